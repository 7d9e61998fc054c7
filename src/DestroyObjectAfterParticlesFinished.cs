/*
 * Checks the listed particle systems every timeToCheck seconds. Once IsAlive reports none still
 * alive, it destroys its GameObject or passes this component to ObjectPool.Return, as
 * returnObjectToPooler selects.
 */
using UnityEngine;

public class DestroyObjectAfterParticlesFinished : MonoBehaviour
{
	public ParticleSystem[] particlesToListen;
	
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
			accumulatedTime -= timeToCheck;
			CheckForDestruction();
		}
	}
	
	private void CheckForDestruction ()
	{
		// Starts true, so an empty particlesToListen counts as finished; the first live system
		// clears it and ends the scan.
		bool wasDestroyed = true;
		
		foreach(ParticleSystem particle in particlesToListen)
		{
			if(!particle.IsAlive())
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
				DestroyObjectAfterParticlesFinished self = this;
				ObjectPool.Return(ref self, true, null);
			}
		}
	}
}
