/*
 * Base for objects that track a spawned flag: Respawn sets it, Despawned clears it and raises
 * DespawnListeners, and ForceDespawn, when canDespawn holds, also deactivates the game object.
 */
using UnityEngine;

public abstract class Respawnable : MonoBehaviour {

	public delegate void ObjectDespawned(Respawnable obj);
	public event ObjectDespawned DespawnListeners;
	
	public bool IsSpawned { get; protected set; }

	public bool canDespawn = true;

	public virtual void Respawn() {
		IsSpawned = true;
	}

	public virtual void Despawned() {
		IsSpawned = false;
		if(DespawnListeners != null)
			DespawnListeners(this);
	}

	public virtual void ForceDespawn() {
		if(canDespawn) {
			Despawned();
			gameObject.SetActive(false);
		}
	}
}
