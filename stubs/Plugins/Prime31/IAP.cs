// Stands in for Prime31's billing plug-in (IAP, GoogleIAB, GoogleIABManager, IAPProduct and the
// toList extension) on Android. Billing is supported and product data comes from a small
// catalogue; no payment is ever taken, so every purchase answers unpaid. Only a test's own call
// (TestAnswerPaid, TestOwn) makes a purchase answer paid or the store list an owned product. The
// player's purchases belong to one device, i.e. one data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public double price;
        public string currencyCode;

        public override string ToString()
        {
            return productId + " (" + price + " " + currencyCode + ")";
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null)
                billingSupportedEvent();
        }
    }

    public static class GoogleIAB
    {
        public static void consumeProduct(string sku)
        {
            IAP.Owned().Remove(sku);
            Debug.Log("Billing: consumed " + sku);
        }
    }

    public static class IAP
    {
        static readonly IAPProduct[] catalogue =
        {
            new IAPProduct { productId = "com.gamestudio.dictator.full", price = 2.99, currencyCode = "USD" },
            new IAPProduct { productId = "com.gamestudio.dictator.dlc_0", price = 1.99, currencyCode = "USD" },
            new IAPProduct { productId = "com.gamestudio.dictator.budget", price = 0.99, currencyCode = "USD" },
        };

        static string device;
        static readonly HashSet<string> owned = new HashSet<string>();
        static string paidSignature;

        /// <summary>Products the player owns on this device; another data folder is another
        /// device, which starts with none and answers unpaid.</summary>
        internal static HashSet<string> Owned()
        {
            if (device != Application.persistentDataPath)
            {
                device = Application.persistentDataPath;
                owned.Clear();
                paidSignature = null;
            }
            return owned;
        }

        /// <summary>Test hook: purchases answer paid, with this signature over the store's receipt,
        /// until the data folder changes; null makes them answer unpaid again.</summary>
        public static void TestAnswerPaid(string signature)
        {
            Owned();
            paidSignature = signature;
        }

        /// <summary>Test hook: the store lists sku as owned by the player.</summary>
        public static void TestOwn(string sku)
        {
            Owned().Add(sku);
        }

        public static void init(string androidPublicKey)
        {
            GoogleIABManager.RaiseBillingSupported();
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            completionHandler(catalogue.Where(p => androidSkus.Contains(p.productId)).ToList());
        }

        public static void purchaseConsumableProduct(string sku, Action<bool, string, string> completionHandler)
        {
            Purchase(sku, true, completionHandler);
        }

        public static void purchaseNonconsumableProduct(string sku, Action<bool, string, string> completionHandler)
        {
            Purchase(sku, false, completionHandler);
        }

        /// <summary>Answers (paid, receipt or error, signature).</summary>
        static void Purchase(string sku, bool consumable, Action<bool, string, string> completionHandler)
        {
            if (Owned().Contains(sku))
            {
                Debug.Log("Billing: " + sku + " is already owned");
                completionHandler(false, "Item Already Owned", null);
            }
            else if (paidSignature == null)
            {
                Debug.Log("Billing: purchase of " + sku + " not paid");
                completionHandler(false, "Payment not completed", null);
            }
            else
            {
                // Consumables are consumed at once, as the plug-in does after a purchase.
                if (!consumable)
                    owned.Add(sku);
                Debug.Log("Billing: purchase of " + sku + " paid");
                completionHandler(true, "{\"productId\":\"" + sku + "\",\"purchaseState\":0}", paidSignature);
            }
        }

        /// <summary>Calls back with the id of each product the player owns.</summary>
        public static void restoreCompletedTransactions(Action<string> onProductRestored)
        {
            foreach (var sku in Owned().ToList())
                onProductRestored(sku);
        }
    }

    public static class ArrayExtensions
    {
        public static List<T> toList<T>(this T[] array)
        {
            return new List<T>(array);
        }
    }
}
