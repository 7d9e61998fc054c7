using System;
using UnityEngine;

/// <summary>
/// A trigger on an entity that tells its listeners about every collider staying in it. It is also
/// the entity's weapon there, but it strikes only when the entity says so, not on touch.
/// </summary>
public class DelegateTriggerEvents : ProxyWeapon
{
    public event Action<Collider> TriggerStayListener;

    protected override void OnTriggerEnter(Collider coll)
    {
    }

    void OnTriggerStay(Collider coll)
    {
        if (TriggerStayListener != null)
        {
            TriggerStayListener(coll);
        }
    }
}
