/*
 * Companion that attracts only resource collectables of one configured type, using a second type
 * during boss battles, and can stop all its child particle systems.
 */
using UnityEngine;

public class AttractResourcesCompanion : AttractCollectablesCompanion
{
    public IngameCollectables collectableTypeToAttract;

    public IngameCollectables collectableTypeToAttractBoss;

    protected override bool ShouldAttract(Collectable collectable)
    {
        CollectableResource resource = collectable as CollectableResource;
        if (resource == null)
        {
            return false;
        }

        // Checked on every call, so the choice follows isBossBattle at that moment.
        if (SceneSingletonRequireExisting<IngameController>.Instance.isBossBattle)
        {
            return (resource.ingameCollectables == collectableTypeToAttractBoss);
        }

        return (resource.ingameCollectables == collectableTypeToAttract);
    }

    public override void DisableParticleSystem()
    {
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in pss)
        {
            ps.Stop();
        }
    }
}
