// Stands in for the in-app billing service (namespace UnityEngine.Purchasing) and the game's store
// front namespace (Stores), not rebuilt. Billing answers "not paid" to every purchase; only a test's
// own call to Billing.PayNext lets one purchase of a product go through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class Billing
    {
        private static readonly Dictionary<string, int> approved = new Dictionary<string, int>();
        private static readonly List<string> requests = new List<string>();

        /// <summary>Every product id asked for, oldest first.</summary>
        public static IReadOnlyList<string> Requests
        {
            get { return requests; }
        }

        /// <summary>
        /// Answers at once through onResult(productId, paid). paid is false unless a test called
        /// PayNext for this product and that approval is not used up yet.
        /// </summary>
        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            requests.Add(productId);
            bool paid = false;
            int count;
            if (productId != null && approved.TryGetValue(productId, out count) && count > 0)
            {
                approved[productId] = count - 1;
                paid = true;
            }
            if (onResult != null)
            {
                onResult(productId, paid);
            }
        }

        /// <summary>Test hook: the next purchase of productId is paid.</summary>
        public static void PayNext(string productId)
        {
            int count;
            approved.TryGetValue(productId, out count);
            approved[productId] = count + 1;
        }

        /// <summary>Forgets approvals and requests.</summary>
        public static void Reset()
        {
            approved.Clear();
            requests.Clear();
        }
    }
}

namespace Stores
{
    /// <summary>
    /// Keeps the namespace in existence for `using Stores;`; no file calls anything in it.
    /// </summary>
    internal static class StoresNamespace
    {
    }
}
