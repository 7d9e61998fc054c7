using UnityEngine;

/// <summary>
/// Something in the run the hero picks up by touching it, or that is pulled in and collected for
/// him. Collecting it makes it vanish.
/// </summary>
public class Collectable : Respawnable
{
    public override void Respawn()
    {
        gameObject.SetActive(true);
        base.Respawn();
    }

    public virtual void Collect()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Despawned();
        gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.GetComponentInParent<PlayerCharacter>() != null)
        {
            Collect();
        }
    }
}
