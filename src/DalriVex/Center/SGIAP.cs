/*
 * Wraps Prime31 billing. Awake waits for Google's billing-supported event, then Init requests
 * store data for every configured product and caches the results keyed by store product id. Buy
 * finds a cached product, requests its data again, then starts a consumable or non-consumable
 * purchase; a successful purchase is sent to analytics and checked by the replaceable
 * checkPaymentFunction, an RSA signature check by default, before the caller hears the outcome.
 * Restore reports only owned products found in the cache, and every static member relies on Awake
 * having set the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Prime31;
using UnityEngine;

namespace DalriVex.Center
{
	public class SGIAP : MonoBehaviour
    {
        private static SGIAP instance;

        /// <summary>
        /// Filled only from Init's store response; until that arrives, lookups find nothing.
        /// </summary>
        private Dictionary<string, IAPProduct> storeProducts;


        private void Awake()
        {
            storeProducts = new Dictionary<string, IAPProduct>();
            instance = this;

            // The default verifier is set in Awake, so a replacement must be assigned after this
            // component wakes.
            checkPaymentFunction = VerifyAndroid;

            System.Action successInit = null;
            System.Action<string> errorInit = null;

            // Each handler removes itself when it fires; the variables are declared as null first
            // so each lambda can refer to itself.
            successInit = () => {
                GoogleIABManager.billingSupportedEvent -= successInit;
                
                Init();
            };
            errorInit = error => {
                GoogleIABManager.billingNotSupportedEvent -= errorInit;

                Debug.LogWarning("Biling is not supported on this device");
            };
            
            // The handlers are subscribed before IAP.init so an event raised during init isn't
            // missed.
            GoogleIABManager.billingSupportedEvent += successInit;
            GoogleIABManager.billingNotSupportedEvent += errorInit;
            
            IAP.init(SGCenter.instance.iapSettings.android.publicKey);
        }

        private void Init() {
            string[] productNames = SGCenter.instance.iapSettings.products;

            // Get paths
            var androidPaths = productNames.Select(p => SGCenter.instance.iapSettings.android.bundleName + "." + p)
                                     .ToArray();
            // Each name becomes bundleName + "." + name, e.g. bundle "com.game" and "coins" give
            // "com.game.coins".
            var iosPaths = productNames.Select(p => SGCenter.instance.iapSettings.ios.bundleName + "." + p)
                                 .ToArray();

            // Init IAP
            IAP.requestProductData(iosPaths, androidPaths, storeProducts =>
            {
                // On failure the previously cached products stay in place.
                if (storeProducts == null)
                {
                    Debug.LogWarning("Couldn't retrieve IAP from store");
                    return;
                }

                // The lambda parameter hides the field, so this. is needed to reach the cache.
                this.storeProducts.Clear();

                foreach (var p in storeProducts)
                    this.storeProducts.Add(p.productId, p);
            });
        }

        #region Get item info

        private static string GetProductId(string name)
        {
            // Keys are built with the Android bundle name, e.g. "coins" becomes "com.game.coins".
            return SGCenter.instance.iapSettings.android.bundleName + "." + name;
        }
        
        public static IAPProduct GetProduct(string name)
        {
            // Unknown names return null; Buy(string, ...) turns that null into an exception.
            if (!instance.storeProducts.ContainsKey(GetProductId(name)))
               return null;

            return instance.storeProducts[GetProductId(name)];
        }

        public static IEnumerable<IAPProduct> GetProducts()
        {
            return instance.storeProducts.Values;
        }

        #endregion

        #region Buy items

        public delegate void DBuyResult(bool result, IAPProduct product, string error);

        public static void Buy(string productName, bool consumable, DBuyResult callback, string zone = "default")
        {
            var product = GetProduct(productName);

            if (product == null)
                throw new Exception(string.Format("Couldn't find product with name `{0}`. Do you call Init() first ?", productName));

            Buy(product, consumable, callback, zone);
        }

        public static void Buy(IAPProduct product, bool consumable, DBuyResult callback, string zone = "default")
        {
            if (product == null)
                throw new NullReferenceException("product cannot be null");

            var skus = new []{product.productId};

            // The purchase starts from this request's callback and uses the product that was
            // passed in.
            IAP.requestProductData(skus, skus, result => { ApplyItem(product, consumable, callback, zone); });
        }

        private static void ApplyItem(IAPProduct product, bool consumable, DBuyResult callback, string zone = "")
        {
            // On success the second and third arguments are passed on as the receipt and the
            // signature; on failure the second one carries the store's error text.
            var action = new Action<bool, string, string>((result, error, signature) => {
                if (result)
                {
                    // Recorded before checkPaymentFunction runs, so the sale is logged whatever
                    // the verification result.
                    SGAnalytics.NewBusinessEvent(product, zone);

                    checkPaymentFunction(product, error, signature, (purchaseResult) => {
                        if (purchaseResult)
                            callback(true, product, null);
                        else
                        {
                            Debug.LogWarning(string.Format("Cheating IAP attempt with {0}", product));

                            callback(false, product, "Spoofed transaction");
                        }
                    });
                }
                else
                {
                    //item already owned, consume it
                    if (consumable && error.IndexOf("Item Already Owned") >= 0)
                    {
                        // The caller still gets false together with the store's error text after
                        // the consume request.
                        GoogleIAB.consumeProduct(product.productId);

                        callback(false, product, error);
                    }
                    else
                        callback(false, product, error);
                } 
            });
            
            if (consumable)
                IAP.purchaseConsumableProduct(product.productId, action);
            else
                IAP.purchaseNonconsumableProduct(product.productId, action);
        }

        #endregion

        #region Restore transactions

        public delegate void DRestoreResult(IAPProduct product);

        public static void RestoreTransactions(DRestoreResult callback)
        {
            // The billing lists the ids of the products the player owns; only those loaded from
            // the store as this app's products are reported.
            IAP.restoreCompletedTransactions(productId =>
            {
                IAPProduct product;
                // Ids missing from the cache, e.g. before Init's response arrives, are skipped
                // without a callback.
                if (instance.storeProducts.TryGetValue(productId, out product))
                    callback(product);
            });
        }

        #endregion

        /// <summary>
        /// The caller's purchase callback runs only after an implementation invokes this callback
        /// with its verdict.
        /// </summary>
        public delegate void DExternalCheckPayment(IAPProduct product, string storeReceiptOrError, string storeSignature, Action<bool> callback);

        public static DExternalCheckPayment checkPaymentFunction;

        /// <summary>
        /// Loads the configured public key, copies it through XML into a new RSA provider, and
        /// checks the base64 store signature over the UTF-8 receipt with SHA-1. Exceptions inside
        /// the try, such as a malformed signature, are logged and leave result false.
        /// </summary>
        static void VerifyAndroid(IAPProduct product, string storeReceipt, string storeSignature, Action<bool> callback)
        {
            RSACryptoServiceProvider RSA = PEMKeyLoader.CryptoServiceProviderFromPublicKeyInfo(SGCenter.instance.iapSettings.android.publicKey);

            String PublicKeyXML = RSA.ToXmlString(false);

            bool result = false;

            try
            {
                RSACryptoServiceProvider verificationRSA = new RSACryptoServiceProvider();

                verificationRSA.FromXmlString(PublicKeyXML);

                // Verifying the JSON request
                byte[] Signature = Convert.FromBase64String(storeSignature);

                var Hash = new SHA1Managed();

                var JsonData = Encoding.UTF8.GetBytes(storeReceipt);

                result = verificationRSA.VerifyData(JsonData, Hash, Signature);
            }
            catch (Exception e)
            {
                Debug.LogError("Error in SGIAP.VerifyGoogle(): " + e.Message + " " + e.StackTrace);
            }
            
            callback(result);
        }
    }
}
