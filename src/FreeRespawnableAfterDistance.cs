using UnityEngine;
using System.Collections;

/// <summary>
/// Once a second, returns its Respawnable to the pool when the player has run at least
/// distanceToDespawn units past it (toward -X, the way the run goes).
/// </summary>
public class FreeRespawnableAfterDistance : MonoBehaviour 
{
	protected Respawnable target;

	public float distanceToDespawn = 30;

	void OnEnable()
	{
		target = GetComponent<Respawnable>();

		// Without a Respawnable on this object there is nothing to recycle, so no polling starts.
		if(target == null)
			return;
		
		StartCoroutine(DespawnAfterDistance());
	}

	protected IEnumerator DespawnAfterDistance()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);

			if (target == null)
				yield break;

			float px = IngameController.Instance.Player.transform.position.x;
			float rel = px - transform.position.x;

			// rel is the player's x minus the object's; e.g. with 30, player at 20 and object at 60
			// gives rel -40, so it is recycled, while rel 40 (not yet passed) keeps it.
			if (rel > -distanceToDespawn)
				continue;
			
			///This object will return to the pool.

			if (target.IsSpawned)
				target.ForceDespawn();

			ObjectPool.Return(ref target, true, null);
		}
	}
}
