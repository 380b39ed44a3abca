/*
 * Sells gem packs and an ad-removal product through Unity IAP and applies the reward when the
 * store confirms it. Start calls InitializePurchasing if the static controller is still null. That
 * registers four consumable IDs and one non-consumable and passes this object to UnityPurchasing
 * as the listener. OnInitialized later stores the controller and extension provider, which every
 * other method checks through IsInitialized. Buy calls go through BuyProductID, which only starts
 * an asynchronous purchase. The reward is applied in ProcessPurchase, which adds gems or sets the
 * no-ads flag in GlobalData and PlayerPrefs. RestorePurchases acts only on iPhone and macOS
 * players.
 */
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace CompleteProject
{
    public class Purchaser : MonoBehaviour, IStoreListener
    {

        /// <summary>
        /// Static, so it is shared by every Purchaser instance. It stays null until OnInitialized
        /// runs, so a Purchaser created after a successful initialization skips it in Start.
        /// </summary>
        private static IStoreController m_StoreController; 
        private static IExtensionProvider m_StoreExtensionProvider; 


        /// <summary>
        /// Each entry needs a matching case in ProcessPurchase's switch. An ID listed here without
        /// a case would be completed without adding any gems.
        /// </summary>
        public static string[] kProductIDConsumable = new string[] { "1pack", "2pack", "3pack", "4pack" };


        public static string kProductIDNonConsumable = "no_ads";

        private void Start()
        {

            if (m_StoreController == null)
            {

                InitializePurchasing();
            }
        }


        public void InitializePurchasing()
        {

            if (IsInitialized())
            {
                return;
            }

            // The builder collects the product definitions, and StandardPurchasingModule picks the
            // store backend for the current platform.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


            // Add a product to sell / restore by way of its identifier.
            foreach (string _product in kProductIDConsumable)
                builder.AddProduct(_product, ProductType.Consumable);

            builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);


            // Asynchronous: this returns before the store answers, and OnInitialized or
            // OnInitializeFailed is called on this object later. Until then, buy and restore calls
            // log "Not initialized" and do nothing.
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {

            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        /// <summary>
        /// name goes straight to the store as the product ID, so it must be one of
        /// kProductIDConsumable, such as "2pack". The analytics event is logged when the purchase
        /// is requested, so it also fires for purchases that later fail or are cancelled.
        /// </summary>
        public void BuyConsumable(string name)
        {
            BuyProductID(name);
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, "purchase_gems_" + name);
        }

        /// <summary>
        /// name_screen only prefixes the analytics value; for example, "shop" in round 3 gives
        /// "shoppush_no_ads3".
        /// </summary>
        public void BuyNonConsumable(string name_screen)
        {

            BuyProductID(kProductIDNonConsumable);

            if (SceneManager.GetActiveScene().name == "Main")
            {
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, name_screen + "push_no_ads" + GlobalData.RoundNumber);
            }
            else
            {
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.ParameterGroupId, "session_" + GlobalData.SessionCount, name_screen + "push_no_ads" + GlobalData.RoundNumber);
            }
        }

        void BuyProductID(string productId)
        {
            if (IsInitialized())
            {
                // WithID gives null for an ID not registered in InitializePurchasing, and that
                // case takes the FAIL branch.
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // This only opens the store flow; the outcome arrives later through
                    // ProcessPurchase or OnPurchaseFailed.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }


        public void RestorePurchases()
        {

            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }


            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");


                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // The callback's result only reports whether the restore request ran. Restored
                // products are delivered again through ProcessPurchase, where "no_ads" reapplies
                // the flag.
                apple.RestoreTransactions((result) => {

                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }



        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            // After these two assignments IsInitialized returns true, and buying and restoring are
            // enabled.
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {

            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // IndexOf returns -1 when the ID is not in the consumable list, so 0 or more means it
            // is one of the gem packs.
            if (System.Array.IndexOf(kProductIDConsumable, args.purchasedProduct.definition.id) >= 0)
                {
                    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                    switch (args.purchasedProduct.definition.id)
                    {
                        case "1pack":
                            // Gems granted per pack: 1pack 50, 2pack 75, 3pack 125, 4pack 175; for
                            // example, a balance of 100 becomes 225 after 3pack. Each case writes
                            // the balance to PlayerPrefs "Diamond" at once so it persists.
                            GlobalData.Diamond += 50;
                            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                            print("you have purchase 100 gems");
                            break;
                        case "2pack":
                            GlobalData.Diamond += 75;
                            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                            print("you have purchase 200 gems");
                            break;
                        case "3pack":
                            GlobalData.Diamond += 125;
                            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                            print("you have purchase 300 gems");
                            break;
                        case "4pack":
                            GlobalData.Diamond += 175;
                            PlayerPrefs.SetInt("Diamond", GlobalData.Diamond);
                            print("you have purchase 400 gems");
                            break;
                    }
                }

            else if (string.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, System.StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // Set both in memory and in PlayerPrefs, so the flag survives a restart as well as
                // applying now.
                GlobalData.NoADSPurchaser = 1;
                PlayerPrefs.SetInt("NoADSPurchaser", 1);
                // Expects an Admob_Runner object in the "Game" scene and a Main object in every
                // other scene; the call is made on whichever FindObjectOfType returns.
                if (SceneManager.GetActiveScene().name == "Game")
                {
                    FindObjectOfType<Admob_Runner>().OffADSPurchase();
        
                }
                else
                {
                    FindObjectOfType<Main>().NoADSPurchase();
                }
                print("you have purchase NO ADS!");
            }
            else
            {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating wither this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch.  Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {

            // Logs the store-specific ID rather than definition.id used elsewhere.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
    }
}
