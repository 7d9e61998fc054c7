/*
 * Checks the listed Animation components every timeToCheck seconds. Once none of them is playing,
 * it either destroys its GameObject or passes this component to ObjectPool.Return, as
 * returnObjectToPooler selects.
 */
using UnityEngine;

public class DestroyObjectAfterAnimationFinished : MonoBehaviour
{
	public Animation[] animationsToListen;
	
	private float accumulatedTime = 0.0f;
	public float timeToCheck = 1.0f;

	public bool returnObjectToPooler = true;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		accumulatedTime += Time.deltaTime;;
		if(accumulatedTime > timeToCheck)
		{
			// Subtracting instead of zeroing keeps the overshoot, so the checks stay on the
			// timeToCheck cadence.
			accumulatedTime -= timeToCheck;
			CheckForDestruction();
		}
	}
	
	private void CheckForDestruction ()
	{
		// Starts true, so an empty animationsToListen counts as finished.
		bool wasDestroyed = true;
		
		foreach(Animation anim in animationsToListen)
		{
			if(!anim.isPlaying)
				continue;
			
			wasDestroyed = false;
			break;
		}
		
		if(wasDestroyed)
		{
			if(!returnObjectToPooler)
			    Destroy(gameObject);
			else
			{
				DestroyObjectAfterAnimationFinished self = this;
				ObjectPool.Return(ref self, true, null);
			}
		}
	}
}
