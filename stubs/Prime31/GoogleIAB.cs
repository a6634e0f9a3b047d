// Stand-in for Prime31 Google Play billing: the sku list from Prime31/skus.json; purchases go unpaid unless a test pays for the next one.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        static bool initialized;
        static bool payNextPurchase;
        static int orderCount;
        /// <summary>
        /// Owned purchases and issued receipts live only in memory for this process, whereas Google
        /// Play keeps ownership with the user's account.
        /// </summary>
        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
        static readonly HashSet<string> issuedReceipts = new HashSet<string>();

        /// <summary>
        /// publicKey is ignored in this stub, and billing is always reported as supported on the
        /// next frame. billingNotSupportedEvent is never raised, unlike the Prime31 plugin, which
        /// asks Google Play.
        /// </summary>
        public static void init(string publicKey)
        {
            Engine.NextFrame(() =>
            {
                initialized = true;
                GoogleIABManager.RaiseBillingSupported();
            });
        }

        public static void queryInventory(string[] skus)
        {
            Engine.NextFrame(() =>
            {
                if (!initialized)
                {
                    GoogleIABManager.RaiseQueryInventoryFailed("Billing service is not initialised");
                    return;
                }
                List<string> wanted = new List<string>(skus);
                List<GoogleSkuInfo> skuInfos = LoadSkus().FindAll(s => wanted.Contains(s.productId));
                GoogleIABManager.RaiseQueryInventorySucceeded(owned.FindAll(p => wanted.Contains(p.productId)), skuInfos);
            });
        }

        public static void purchaseProduct(string sku)
        {
            bool paid = payNextPurchase;
            payNextPurchase = false;
            Engine.NextFrame(() =>
            {
                if (!initialized || !LoadSkus().Exists(s => s.productId == sku))
                {
                    GoogleIABManager.RaisePurchaseFailed("Item unavailable: " + sku, 4);
                }
                else if (owned.Exists(p => p.productId == sku))
                {
                    GoogleIABManager.RaisePurchaseFailed("Item already owned: " + sku, 7);
                }
                else if (!paid)
                {
                    // No purchase dialog is shown. An unpaid purchase simply fails with response
                    // 1, Google Play's user-canceled code, just as 4 and 7 above are its
                    // item-unavailable and already-owned codes.
                    GoogleIABManager.RaisePurchaseFailed("Purchase was not paid", 1);
                }
                else
                {
                    GooglePurchase purchase = Issue(sku);
                    owned.Add(purchase);
                    GoogleIABManager.RaisePurchaseSucceeded(purchase);
                }
            });
        }

        public static void consumeProduct(string sku)
        {
            Engine.NextFrame(() =>
            {
                GooglePurchase purchase = owned.Find(p => p.productId == sku);
                if (purchase == null)
                {
                    GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
                    return;
                }
                owned.Remove(purchase);
                GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
            });
        }

        // Test-only: the next purchaseProduct is paid and succeeds with a receipt the backend accepts.
        public static void SucceedNextPurchaseForTest()
        {
            payNextPurchase = true;
        }

        internal static bool IsIssuedReceipt(string originalJson, string signature)
        {
            return issuedReceipts.Contains(originalJson + "\n" + signature);
        }

        static GooglePurchase Issue(string sku)
        {
            string orderId = "GPA.0000-" + (++orderCount).ToString("0000") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The signature is random bytes rather than a Google Play RSA signature, so only
            // IsIssuedReceipt accepts the receipt and signature pair. orderCount numbers the
            // orders from 1 for each process.
            GooglePurchase purchase = new GooglePurchase
            {
                productId = sku,
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
                signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
            };
            purchase.originalJson = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", orderId },
                { "productId", sku },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") },
            });
            issuedReceipts.Add(purchase.originalJson + "\n" + purchase.signature);
            return purchase;
        }

        static List<GoogleSkuInfo> LoadSkus()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Prime31", "skus.json");
            return JsonConvert.DeserializeObject<List<GoogleSkuInfo>>(File.ReadAllText(path));
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported() { Log("billing supported"); billingSupportedEvent?.Invoke(); }
        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { Log("inventory: " + skus.Count + " skus, " + purchases.Count + " owned"); queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void RaiseQueryInventoryFailed(string error) { Log("inventory failed: " + error); queryInventoryFailedEvent?.Invoke(error); }
        internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { Log("purchased " + purchase.productId); purchaseSucceededEvent?.Invoke(purchase); }
        internal static void RaisePurchaseFailed(string error, int response) { Log("purchase failed: " + error); purchaseFailedEvent?.Invoke(error, response); }
        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { Log("consumed " + purchase.productId); consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void RaiseConsumePurchaseFailed(string error) { Log("consume failed: " + error); consumePurchaseFailedEvent?.Invoke(error); }

        static void Log(string line)
        {
            Debug.Log("[GoogleIAB] " + line);
        }
    }

    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased }

        public string productId;
        public GooglePurchaseState purchaseState;
        public string originalJson;
        public string signature;
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string price;
        public long priceAmountMicros;
        public string priceCurrencyCode;
    }
}
