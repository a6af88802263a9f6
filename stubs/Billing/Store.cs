// Stand-in for the platform store (in-app billing) that the game's InAppPurchaseSup sells
// through. Nothing is ever paid here: a purchase fails unless a test has approved that product
// first with Approve. A paid product stays owned.
using System.Collections.Generic;

namespace Billing
{
    public static class Store
    {
        static readonly List<string> approved = new List<string>();
        static readonly List<string> owned = new List<string>();

        /// <summary>For tests: the next purchase of productId is paid.</summary>
        public static void Approve(string productId)
        {
            approved.Add(productId);
        }

        /// <summary>For tests: forgets every approval and purchase.</summary>
        public static void Reset()
        {
            approved.Clear();
            owned.Clear();
        }

        /// <summary>True when the purchase was paid.</summary>
        public static bool Purchase(string productId)
        {
            if (!approved.Remove(productId)) return false;
            owned.Add(productId);
            return true;
        }

        public static bool Owns(string productId)
        {
            return owned.Contains(productId);
        }
    }
}
