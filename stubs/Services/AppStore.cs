// Stand-in for an in-app purchase store: knows the registered products and prices; every purchase is unpaid unless a test says otherwise.
using System;
using System.Collections.Generic;

namespace Services
{
    public static class AppStore
    {
        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        private static bool payNext;

        public static bool IsInitialized { get; private set; }

        /// <summary>Records the products and their price strings, then calls onInitialized at once.</summary>
        public static void Initialize(IDictionary<string, string> productPrices, Action onInitialized)
        {
            prices.Clear();
            if (productPrices != null)
            {
                foreach (KeyValuePair<string, string> kv in productPrices)
                {
                    prices[kv.Key] = kv.Value;
                }
            }
            IsInitialized = true;
            if (onInitialized != null)
            {
                onInitialized();
            }
        }

        /// <summary>The registered price string, or null for an unknown product.</summary>
        public static string GetPrice(string productId)
        {
            string price;
            return productId != null && prices.TryGetValue(productId, out price) ? price : null;
        }

        /// <summary>Answers onResult(productId, false), unless PayNextPurchaseForTest was called just before.</summary>
        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            bool paid = payNext && IsInitialized && productId != null && prices.ContainsKey(productId);
            payNext = false;
            if (onResult != null)
            {
                onResult(productId, paid);
            }
        }

        /// <summary>Test use only: the next purchase is answered as paid.</summary>
        public static void PayNextPurchaseForTest()
        {
            payNext = true;
        }

        internal static void ResetState()
        {
            prices.Clear();
            payNext = false;
            IsInitialized = false;
        }
    }
}
