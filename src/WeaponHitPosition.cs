/// <summary>
/// Holds the world-space point where a hit landed.
/// </summary>
public class WeaponHitPosition  {

    public UnityEngine.Vector3 hitPosition = UnityEngine.Vector3.zero;
	
    public WeaponHitPosition(UnityEngine.Vector3 HitPosition)
    {
        hitPosition = HitPosition;
    }
}
