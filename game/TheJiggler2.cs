/*
 * Animates its own transform every frame from a clock that counts seconds since the first Update.
 * Each enabled channel sets every axis to initial + sin(t * speed + offset) * amplitude, with the
 * initial values captured in Start. Position works in world space, rotation in local Euler degrees
 * and scale locally. Position and rotation can instead ramp linearly; scale has no such mode.
 */
using UnityEngine;

public class TheJiggler2 : MonoBehaviour {
	public bool position;
	public bool continuousTran;
	public Vector3 PosSpeed;
	public Vector3 PosOffset;
	public Vector3 PosAmplitude;
	
	public bool rotation;
	public bool continuousRot;
	public Vector3 RotSpeed;
	public Vector3 RotOffset;
	public Vector3 RotAmplitude;
	
	public bool scale;
	public Vector3 ScaleSpeed;
	public Vector3 ScaleOffset;
	public Vector3 ScaleAmplitude;

	private float sinCounter;
	
	private Vector3 initialPosition;
	private Vector3 initialRotation;
	private Vector3 initialScale;
	
	private Vector3 newPosition;
	private Vector3 newRotation;
	private Vector3 newScale;
	
	protected void Start(){
		//Store the initial Transform.
		initialPosition=transform.position;
		initialRotation=transform.localEulerAngles;
		initialScale=transform.localScale;
	}
	protected void Update () {
		// The clock is never reset; it only grows by each frame's delta time.
		sinCounter+=Time.deltaTime;
		
		//Jiggle the position of this object.
		if(position){
			if(!continuousTran){
				// With speed 2, offset 0 and amplitude 0.5, at t = 0.785 seconds the sine is about
				// 1, so x sits 0.5 above its start.
				newPosition.x=(Mathf.Sin(sinCounter*PosSpeed.x+PosOffset.x))*PosAmplitude.x+initialPosition.x;
				newPosition.y=(Mathf.Sin(sinCounter*PosSpeed.y+PosOffset.y))*PosAmplitude.y+initialPosition.y;
				newPosition.z=(Mathf.Sin(sinCounter*PosSpeed.z+PosOffset.z))*PosAmplitude.z+initialPosition.z;
			}else{
				// The continuous mode ramps by ten times the speed and offset from the initial value.
				newPosition.x=(sinCounter*PosSpeed.x+PosOffset.x)*10+initialPosition.x;
				newPosition.y=(sinCounter*PosSpeed.y+PosOffset.y)*10+initialPosition.y;
				newPosition.z=(sinCounter*PosSpeed.z+PosOffset.z)*10+initialPosition.z;
			}
			// An axis with zero amplitude stays at its initial value, so one channel can move a
			// single axis.
			transform.position=newPosition;
		}
		
		//Jiggle the rotation of this object.
		if(rotation){
			if(!continuousRot){
				newRotation.x=(Mathf.Sin(sinCounter*RotSpeed.x+RotOffset.x))*RotAmplitude.x+initialRotation.x;
				newRotation.y=(Mathf.Sin(sinCounter*RotSpeed.y+RotOffset.y))*RotAmplitude.y+initialRotation.y;
				newRotation.z=(Mathf.Sin(sinCounter*RotSpeed.z+RotOffset.z))*RotAmplitude.z+initialRotation.z;
			}else{
				// As with position, speed 1 and offset 0 put the axis 30 degrees past its start
				// after 3 seconds.
				newRotation.x=(sinCounter*RotSpeed.x+RotOffset.x)*10+initialRotation.x;
				newRotation.y=(sinCounter*RotSpeed.y+RotOffset.y)*10+initialRotation.y;
				newRotation.z=(sinCounter*RotSpeed.z+RotOffset.z)*10+initialRotation.z;
			}
			transform.localEulerAngles=newRotation;
		}
		
		//Jiggle the scale of this object.
		if(scale){
			newScale.x=(Mathf.Sin(sinCounter*ScaleSpeed.x+ScaleOffset.x))*ScaleAmplitude.x+initialScale.x;
			newScale.y=(Mathf.Sin(sinCounter*ScaleSpeed.y+ScaleOffset.y))*ScaleAmplitude.y+initialScale.y;
			newScale.z=(Mathf.Sin(sinCounter*ScaleSpeed.z+ScaleOffset.z))*ScaleAmplitude.z+initialScale.z;
			
			transform.localScale=newScale;
		}
		
	}
}
