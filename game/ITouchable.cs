/*
 * Callbacks an object implements to receive touches: five of them get a TouchData, and the enable
 * and disable notices get nothing.
 */
using UnityEngine;

public interface ITouchable
{
	void OnTouchBegin(TouchData touch);
	
	void OnTouchEnd(TouchData touch);
	
	void OnTouchCancelled(TouchData touch);
	
	void OnTouchMove(TouchData touch);
	
	void OnTouchMoveOutside(TouchData touch);
	
	void OnTouchDisabled();
	
	void OnTouchEnabled();
}
