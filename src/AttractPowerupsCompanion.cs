/*
 * Narrows collectable attraction to powerup collectables; every other collectable is ignored.
 */
using UnityEngine;

public class AttractPowerupsCompanion : AttractCollectablesCompanion
{
    protected override bool ShouldAttract(Collectable collectable)
    {
        return collectable is PowerupCollectable;
    }
}
