/*
 * Keeps a shared table of named on/off capabilities. IsSupported treats a name never set as
 * unsupported, HasCapabilityBeenSet tells an unset name apart from one set to false, and
 * SetCapability overwrites any earlier value.
 */
using System.Collections.Generic;
using UnityEngine;

public class CapabilityManager : Singleton<CapabilityManager>
{
    public const string CapabilityRenderTarget = "C_RT";

    protected Dictionary<string, bool> capabilites = new Dictionary<string, bool>();

    public void SetCapability(string capability, bool value)
    {
        capabilites[capability] = value;
    }

    public bool HasCapabilityBeenSet(string capability)
    {
        return capabilites.ContainsKey(capability);
    }

    public bool IsSupported(string capability)
    {
        return capabilites.ContainsKey(capability) && capabilites[capability];
    }
}
