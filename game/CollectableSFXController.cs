using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectableSFXController : MonoBehaviour
{
	public AudioClip[] scoreCollectableClips;
	public int poolSize = 10;
	public float volume = 1f;

	private CollectableAudioSource[] sourcePool;
	private Stack<int> freeStack;
	

	private static CollectableSFXController _instance = null;
	public static CollectableSFXController instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Gets a pooled source and plays a random clip from scoreCollectableClips.
	/// </summary>
	public void PlaySound()
	{
		CollectableAudioSource source = GetFreeAudioSource();
		source.Play(scoreCollectableClips[Random.Range(0, scoreCollectableClips.Length)], volume);
	}

	protected void Awake()
	{
		// Only the first instance builds the pool; later ones keep null pools and PlaySound on
		// them throws.
		if (_instance == null)
		{
			_instance = this;

			GameObject poolObj = new GameObject("CollectableSourcePool");
			poolObj.transform.SetParent(transform);
			
			sourcePool = new CollectableAudioSource[poolSize];
			freeStack = new Stack<int>(poolSize);

			for (int i = 0; i < sourcePool.Length; ++i)
			{
				sourcePool[i] = poolObj.AddComponent<CollectableAudioSource>();
				sourcePool[i].callback = OnSourceBecameFree;
				sourcePool[i].index = i;

				freeStack.Push(i);
			}
		}
	}

	protected CollectableAudioSource GetFreeAudioSource()
	{
		if (freeStack.Count > 0)
		{
			// When every source is busy, a random one is reused and restarts with the new clip.
			return sourcePool[freeStack.Pop()];
		}

		CollectableAudioSource reused = sourcePool[Random.Range(0, sourcePool.Length)];
		// Its running clip no longer calls back, so it returns to the pool once, when the new clip ends.
		reused.StopAllCoroutines();
		return reused;
	}

	protected void OnSourceBecameFree(CollectableAudioSource source)
	{
		// A reused source is pushed only when its last clip ends, so an index sits on the stack once.
		freeStack.Push(source.index);
	}

	protected void OnDestroy()
	{
		if (_instance == this)
		{
			GameObject.Destroy(_instance);
		}
	}
}
