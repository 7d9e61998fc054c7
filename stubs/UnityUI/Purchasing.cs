// Stands in for the in-app billing service (namespace UnityEngine.Purchasing) and the game's store
// front namespace (Stores), not rebuilt. The files only name the namespaces (`using`); no member of
// either is called, so nothing can be bought here.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Keeps the namespace in existence for `using UnityEngine.Purchasing;`.
    /// </summary>
    internal static class PurchasingNamespace
    {
    }
}

namespace Stores
{
    /// <summary>
    /// Keeps the namespace in existence for `using Stores;`.
    /// </summary>
    internal static class StoresNamespace
    {
    }
}
