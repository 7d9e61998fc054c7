/*
 * Destroys its GameObject, or returns it to ObjectPool, once time seconds have passed since it was
 * enabled.
 */
using UnityEngine;

public class DestroyObjectAfterTimeHasPassed : MonoBehaviour
{
	public float time = 1.0f;

	public bool returnObjectToPooler = true;

	protected float currentTime = 1.0f;

	private void OnEnable()
	{
		// Resetting on every enable makes a reused pooled object count down afresh.
		currentTime = time;
	}
	
	void Update ()
	{
		currentTime -= Time.deltaTime;
		if (currentTime < 0)
		{
			if(!returnObjectToPooler)
			    Destroy(gameObject);
			else
			{
				DestroyObjectAfterTimeHasPassed self = this;
				ObjectPool.Return(ref self, true, null);
			}
		}
	}
}
