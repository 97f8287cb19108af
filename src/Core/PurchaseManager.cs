/*
 * Connects the game to Unity IAP. It registers every name in MatchScreen.ResultNames as a
 * consumable product, keeps the store controller and extension provider in static fields once
 * setup succeeds, and handles the store callbacks. A purchase goes from BuyProduct to the store
 * and back into ProcessPurchase. ProcessPurchase pulls the receipt payload out with ReceiptParser,
 * builds a PurchaseRecord from it, and passes the ids to PacketSender4 and MatchScreen.Submit.
 * Buying and restoring do nothing until OnInitialized has set both static fields.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using App.Localization;
using App.Dialogs;
using Network;

namespace Core
{
	public class PurchaseManager : IStoreListener
	{
		/// <summary>
		/// Static, so every PurchaseManager instance shares one store connection.
		/// </summary>
		private static IStoreController storeController;

		private static IExtensionProvider extensionProvider;

		public void Initialize()
		{
			// The wait box opens on every call; OnInitialized closes it through
			// GameScreen.CloseOverlays.
			GameScreen.OpenWaitBox();
			if (storeController == null)
			{
				BuildAndInitialize();
			}
		}

        public void BuildAndInitialize()
        {
            if (IsInitialized())
            {
                return;
            }
            ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(), new IPurchasingModule[0]);
            for (int i = 0; i < MatchScreen.ResultNames.Length; i++)
            {
                configurationBuilder.AddProduct(MatchScreen.ResultNames[i], ProductType.Consumable);
            }
            // Setup is asynchronous: the outcome comes back through OnInitialized or
            // OnInitializeFailed on this listener.
            UnityPurchasing.Initialize(this, configurationBuilder);
        }

        private bool IsInitialized()
        {
            return storeController != null && extensionProvider != null;
        }

        public void BuyProduct(string productId)
        {
            if (IsInitialized())
            {
                Product product = storeController.products.WithID(productId);
                // Unknown ids and products the store marks as unavailable are ignored without any
                // feedback.
                if (product != null && product.availableToPurchase)
                {
                    storeController.InitiatePurchase(product);
                }
            }
        }

        public void ConfirmPurchase(string productId)
        {
            Product product = storeController.products.WithID(productId);
            storeController.ConfirmPendingPurchase(product);
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                return;
            }
            // Apple platforms use the Apple extension and every other platform uses the Google
            // Play one; restored purchases come back through ProcessPurchase, so the empty
            // callbacks discard only the success flag.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(delegate
                {
                });
                return;
            }
            extensionProvider.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(delegate
            {
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            extensionProvider = extensions;
            GameScreen.CloseOverlays();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            PurchaseRecord receipt = new PurchaseRecord(new ReceiptParser(args.purchasedProduct.receipt).Payload);
            PacketSender4.GetInstance().SendStringPairInt(args.purchasedProduct.definition.id, receipt.GetProductId(), 0);
            MatchScreen.Submit(receipt.GetProductId(), args.purchasedProduct.definition.id, args.purchasedProduct.transactionID);
            // Complete tells Unity IAP the purchase is finished, so it is not delivered again;
            // returning Pending would instead hold it until ConfirmPurchase is called.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            GameScreen.OpenDialog(string.Concat(StringTable.PurchaseFailedMessage, StringResources.GetString78(), failureReason));
            storeController.ConfirmPendingPurchase(product);
        }
    }
}
