using System;
using DalriVex.Center;
using UnityEngine;

/// <summary>
/// The game's purchase manager over SGIAP. It lives on its own object, so it goes with the
/// objects of the running game, and is made on first use.
/// </summary>
public class IAPManager : MonoBehaviour
{
    static IAPManager instance;

    public static IAPManager Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("IAPManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<IAPManager>();
            }
            return instance;
        }
    }

    /// <summary>True while a purchase is under way; the menu draws disabled meanwhile.</summary>
    public bool isWaitResult;

    public ShopWindow Shop { get; private set; }

    void Awake()
    {
        Shop = new ShopWindow(this);
    }

    /// <summary>
    /// Restores the player's purchases and applies what each restored non-consumable gives:
    /// `full` removes the banner (the full version), `dlc_N` buys add-on N.
    /// </summary>
    public void TryToRestore()
    {
        SGIAP.RestoreTransactions(product =>
        {
            var name = product.productId.Substring(product.productId.LastIndexOf('.') + 1);
            int addon;
            Debug.Log("Restored " + name);
            if (name == "full")
                Options.RemoveBanner();
            else if (name.StartsWith("dlc_") && int.TryParse(name.Substring(4), out addon))
                Options.BuyAddon(addon);
        });
    }

    /// <summary>Buys the products and shows the shop's message when a purchase fails.</summary>
    public class ShopWindow
    {
        readonly IAPManager manager;
        string message;

        public ShopWindow(IAPManager manager)
        {
            this.manager = manager;
        }

        /// <summary>Buys product (a name under the app's bundle); onSuccess runs only once the
        /// purchase has gone through, with its payment check.</summary>
        public void ShowPurchase(string product, bool consumable, Action onSuccess)
        {
            if (manager.isWaitResult)
                return;
            if (!SGCenter.Initialized || SGIAP.GetProduct(product) == null)
            {
                Debug.LogWarning("Product " + product + " is not available");
                message = "product_not_available";
                return;
            }

            manager.isWaitResult = true;
            try
            {
                SGIAP.Buy(product, consumable, (result, p, error) =>
                {
                    manager.isWaitResult = false;
                    if (result)
                        onSuccess();
                    else
                    {
                        Debug.LogWarning("Purchase of " + product + " failed: " + error);
                        message = "purchase_failed";
                    }
                });
            }
            catch (Exception e)
            {
                manager.isWaitResult = false;
                Debug.LogError("Purchase of " + product + " failed: " + e.Message);
                message = "purchase_failed";
            }
        }

        /// <summary>
        /// Draws the shop's message with an OK button that closes it; true while it shows, so the
        /// screen behind draws nothing and takes no tap.
        /// </summary>
        public bool OnGUI()
        {
            if (message == null)
                return false;

            float w = Screen.height * 0.8f;
            float h = Screen.height * 0.45f;
            GUILayout.BeginArea(new Rect((Screen.width - w) / 2f, (Screen.height - h) / 2f, w, h));
            GUILayout.BeginVertical(string.Empty, "box");
            var style = new GUIStyle("center");
            style.wordWrap = true;
            GUILayout.Label(L._(message), style, GUILayout.ExpandWidth(true), GUILayout.Height(h * 0.6f));
            if (GUIPlus.Button(L._("ok"), "menuHardButton", GUILayout.Height(h * 0.25f)))
                message = null;
            GUILayout.EndVertical();
            GUILayout.EndArea();
            return true;
        }
    }
}
