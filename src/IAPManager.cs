/*
 * Sells the game's consumable store products through Unity IAP and reports each sale. On mobile,
 * Awake registers every id in productIds and starts purchasing, and OnInitialized keeps the
 * controller and Apple extensions. BuyProduct records the chosen index and the caller's success
 * and fail callbacks, which ProcessPurchase and OnPurchaseFailed use later. A receipt that
 * validates for that product calls success, posts the payment log and sends an AppsFlyer purchase
 * event, while a receipt that fails validation calls fail. Three parallel 36-entry arrays indexed
 * by StoreProductType give each product's id, granted jewels and price string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoSingleton<IAPManager>, IStoreListener
{
	/// <summary>
	/// Values 0 to 35 are the indices into productIds, restoreJewelCount and strPriceDollar, so a
	/// new entry here needs a matching entry at the same position in all three arrays.
	/// </summary>
	public enum StoreProductType
	{
		Jewel1 = 0,
		Jewel2 = 1,
		Jewel3 = 2,
		Jewel4 = 3,
		Package_1 = 4,
		Package_2 = 5,
		Package_3 = 6,
		Package_4 = 7,
		Package_5 = 8,
		Package_6 = 9,
		Package_7 = 10,
		PeriodEventChristmas = 11,
		JewelDiscount1 = 12,
		JewelDiscount2 = 13,
		JewelDiscount3 = 14,
		JewelDiscount4 = 15,
		Package_Sale_1 = 16,
		Package_Sale_2 = 17,
		Package_Sale_3 = 18,
		Package_Sale_4 = 19,
		Package_Sale_5 = 20,
		Package_Sale_6 = 21,
		Package_Sale_7 = 22,
		JewelDiscount2_1 = 23,
		JewelDiscount2_2 = 24,
		JewelDiscount2_3 = 25,
		JewelDiscount2_4 = 26,
		Package_Sale2_1 = 27,
		Package_Sale2_2 = 28,
		Package_Sale2_3 = 29,
		Package_Sale2_4 = 30,
		Package_Sale2_5 = 31,
		Package_Sale2_6 = 32,
		Package_Sale2_7 = 33,
		AdFree = 34,
		VIPPackage = 35
	}

	/// <summary>
	/// Null until OnInitialized runs, which includes the whole session off mobile. Until then
	/// GetProduct returns null and BuyProduct returns false.
	/// </summary>
	private static IStoreController m_StoreController;

	private IAppleExtensions m_AppleExtensions;

	private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Store-specific ids in StoreProductType order. ProcessPurchase matches these against
	/// purchasedProduct.definition.storeSpecificId.
	/// </summary>
	private readonly string[] productIds = new string[36]
	{
		"jewel_1_01", "jewel_1_02", "jewel_1_03", "jewel_1_04", "animalpackage_1", "animalpackage_2", "animalpackage_3", "songpackage_1", "songpackage_2", "songpackage_3",
		"jewelpackage_1", "christmas_pack", "jewel_sale_1_01", "jewel_sale_1_02", "jewel_sale_1_03", "jewel_sale_1_04", "animalpackage_sale_1", "animalpackage_sale_2", "animalpackage_sale_3", "songpackage_sale_1",
		"songpackage_sale_2", "songpackage_sale_3", "jewelpackage_sale_1", "jewel_sale2_1_01", "jewel_sale2_1_02", "jewel_sale2_1_03", "jewel_sale2_1_04", "animalpackage_sale2_1", "animalpackage_sale2_2", "animalpackage_sale2_3",
		"songpackage_sale2_1", "songpackage_sale2_2", "songpackage_sale2_3", "jewelpackage_sale2_1", "ad_free_1", "vip_package_1"
	};

	/// <summary>
	/// These are the jewels granted when a validated purchase arrives that no BuyProduct in this
	/// run started. A 0 grants nothing. For example, index 13 grants 2100.
	/// </summary>
	public readonly int[] restoreJewelCount = new int[36]
	{
		1000, 2100, 4400, 9000, 0, 0, 0, 0, 0, 0,
		0, 0, 1000, 2100, 4400, 9000, 0, 0, 0, 0,
		0, 0, 0, 1000, 2100, 4400, 9000, 0, 0, 0,
		0, 0, 0, 0, 0, 1000
	};

	/// <summary>
	/// Price strings sent unchanged as the payment log price for the product at the same index.
	/// </summary>
	public readonly string[] strPriceDollar = new string[36]
	{
		"499", "999", "1999", "3999", "1199", "799", "599", "1199", "499", "299",
		"499", "1199", "249", "499", "999", "1999", "599", "399", "299", "599",
		"249", "149", "249", "99", "199", "399", "799", "249", "149", "99",
		"249", "199", "99", "99", "199", "1299"
	};

	/// <summary>
	/// Index from the last BuyProduct, or -1 before any. It stays set after a purchase completes,
	/// so ProcessPurchase also matches a later purchase of that same product to it.
	/// </summary>
	private int m_selectedStoreIndex = -1;

	/// <summary>
	/// The success and fail callbacks from the last BuyProduct, kept after use. OnInitializeFailed,
	/// OnPurchaseFailed and a failed validation also call the fail callback, for any product.
	/// </summary>
	private Action<PurchaseEventArgs> actionPurchaseSuccess;

	private Action<PurchaseFailureReason> actionPurchaseFail;

	public override void Awake()
	{
		base.Awake();
		// Off mobile, purchasing is never initialized, so the controller stays null.
		if (!Application.isMobilePlatform)
		{
			return;
		}
		StandardPurchasingModule module = StandardPurchasingModule.Instance();
		ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(module);
		configurationBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		for (int i = 0; i < productIds.Length; i++)
		{
			// Every product is registered as Consumable, so it can be bought again and again.
			configurationBuilder.AddProduct(productIds[i], ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, configurationBuilder);
	}

	public Product GetProduct(int storeIdIndex)
	{
		if (m_StoreController == null)
		{
			return null;
		}
		// storeIdIndex must be 0 to 35. Any other value makes the productIds lookup throw
		// IndexOutOfRangeException.
		return m_StoreController.products.WithStoreSpecificID(productIds[storeIdIndex]);
	}

	public bool BuyProduct(int storeIdIndex, Action<PurchaseEventArgs> success, Action<PurchaseFailureReason> fail)
	{
		if (m_StoreController == null)
		{
			return false;
		}
		// The index and callbacks are stored before InitiatePurchase so that ProcessPurchase,
		// which runs later, can tell which product and callbacks this purchase belongs to. A
		// second BuyProduct before the first finishes overwrites them.
		m_selectedStoreIndex = storeIdIndex;
		actionPurchaseSuccess = success;
		actionPurchaseFail = fail;
		m_StoreController.InitiatePurchase(m_StoreController.products.WithStoreSpecificID(productIds[storeIdIndex]));
		return true;
	}

	public void RestorePurchases()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
		{
			Debug.Log("RestorePurchases started ...");
			// m_AppleExtensions is assigned in OnInitialized, so nothing is restored before the
			// store is initialized. The callback here only logs.
			if (m_AppleExtensions == null)
			{
				Debug.Log("RestorePurchases FAIL. Not initialized.");
				return;
			}
			m_AppleExtensions.RestoreTransactions(delegate(bool result)
			{
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				int productIndex = 0;
				while (productIndex < m_StoreController.products.all.Length)
				{
					Product product = m_StoreController.products.all[productIndex];
					string message = string.Format("{0} - {1} - {2}", product.metadata.localizedTitle, product.metadata.localizedPriceString, product.hasReceipt);
					Debug.Log(message);
					productIndex++;
				}
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_StoreController = controller;
		// Kept so that RestorePurchases can call RestoreTransactions on Apple platforms.
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		Debug.Log("Available items: " + controller.products.all.Length);
		foreach (Product product in controller.products.all)
		{
			Debug.Log("item : " + product);
			if (product.availableToPurchase)
			{
				Debug.Log(string.Join(" - ", new string[]
				{
					product.metadata.localizedTitle,
					product.metadata.localizedDescription,
					product.metadata.isoCurrencyCode,
					product.metadata.localizedPrice.ToString(),
					product.metadata.localizedPriceString
				}));
			}
		}
		// Logs the title and localized price of every product, whether or not it is available to
		// buy.
		int productIndex = 0;
		while (productIndex < m_StoreController.products.all.Length)
		{
			Product product = m_StoreController.products.all[productIndex];
			string message = string.Format("{0} - {1}", product.metadata.localizedTitle, product.metadata.localizedPriceString);
			Debug.Log(message);
			productIndex++;
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Billing failed to initialize!");
		// Turns the initialization reason into a PurchaseFailureReason for the fail callback.
		// PurchasingUnavailable and NoProductsAvailable have counterparts, while AppNotKnown and
		// any other reason stay Unknown.
		PurchaseFailureReason purchaseFailureReason = PurchaseFailureReason.Unknown;
		switch (error)
		{
		case InitializationFailureReason.AppNotKnown:
			Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			purchaseFailureReason = PurchaseFailureReason.PurchasingUnavailable;
			Debug.Log("Billing disabled!");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			purchaseFailureReason = PurchaseFailureReason.ProductUnavailable;
			Debug.Log("No products available for purchase!");
			break;
		}
		if (actionPurchaseFail != null)
		{
			actionPurchaseFail(purchaseFailureReason);
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
		Debug.Log("Receipt: " + e.purchasedProduct.receipt);
		bool flag = true;
		// BuyProduct's index and callback belong to this purchase only when it is of that product;
		// any other, such as a deferred one, is handled as one that no BuyProduct started.
		int selectedStoreIndex = (m_selectedStoreIndex != -1 && e.purchasedProduct.definition.storeSpecificId == productIds[m_selectedStoreIndex]) ? m_selectedStoreIndex : -1;
		// The receipt is checked locally against the Google Play and Apple tangle data and the app
		// identifier. Validate throws IAPSecurityException for a receipt that fails the check,
		// which clears flag.
		CrossPlatformValidator crossPlatformValidator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
		try
		{
			IPurchaseReceipt[] array = crossPlatformValidator.Validate(e.purchasedProduct.receipt);
			Debug.Log("Receipt is valid. Contents:");
			IPurchaseReceipt[] array2 = array;
			foreach (IPurchaseReceipt purchaseReceipt in array2)
			{
				Debug.Log(purchaseReceipt.productID);
				Debug.Log(purchaseReceipt.purchaseDate);
				Debug.Log(purchaseReceipt.transactionID);
			}
		}
		catch (IAPSecurityException)
		{
			Debug.Log("Invalid receipt, not unlocking content");
			flag = false;
		}
		if (flag)
		{
			if (selectedStoreIndex != -1 && actionPurchaseSuccess != null)
			{
				actionPurchaseSuccess(e);
			}
			// The sale is reported twice. A payment log carries this product's id, price string
			// and receipt. An AppsFlyer af_purchase event carries the store's currency code and
			// localized price, and invariant culture keeps the decimal separator a dot whatever
			// the device locale.
			if (selectedStoreIndex != -1)
			{
				GameServerLogManager.SendInAppLog(productIds[selectedStoreIndex], strPriceDollar[selectedStoreIndex], e.purchasedProduct.receipt);
				decimal result = 0m;
				decimal.TryParse(strPriceDollar[selectedStoreIndex], out result);
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("af_currency", e.purchasedProduct.metadata.isoCurrencyCode);
				dictionary.Add("af_revenue", e.purchasedProduct.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture));
				dictionary.Add("af_quantity", "1");
				dictionary.Add("af_content_id", e.purchasedProduct.definition.id);
				dictionary.Add("af_description", e.purchasedProduct.metadata.localizedDescription);
				AppsFlyer.trackRichEvent("af_purchase", dictionary);
			}
			else
			{
				// This branch handles purchases that no BuyProduct in this run started. The
				// product is matched by its store id and the jewels from restoreJewelCount are
				// granted; an unknown id grants nothing.
				for (int j = 0; j < productIds.Length; j++)
				{
					if (e.purchasedProduct.definition.storeSpecificId == productIds[j])
					{
						MonoSingleton<PlayerDataManager>.Inst.IncreaseJewelTemp(restoreJewelCount[j]);
						break;
					}
				}
			}
		}
		else if (actionPurchaseFail != null)
		{
			actionPurchaseFail(PurchaseFailureReason.Unknown);
		}
		// Complete is returned for every outcome, valid receipt or not, which tells Unity IAP the
		// transaction is finished, so it is not passed to ProcessPurchase again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("Purchase failed: " + product.definition.id);
		Debug.Log(failureReason);
		if (actionPurchaseFail != null)
		{
			actionPurchaseFail(failureReason);
		}
	}

	private void OnTransactionsRestored(bool success)
	{
		Debug.Log("Transactions restored.");
	}

	private void OnDeferred(Product item)
	{
		Debug.Log("Purchase deferred: " + item.definition.id);
	}

	public string GetPrettyLocalizedPriceString(string localizedPriceString)
	{
		// Inserts a space after a leading non-digit only when a digit follows it. For example,
		// "$4.99" becomes "$ 4.99", while "US$4.99", "4,99 €" and any string shorter than two
		// characters come back unchanged.
		if (!string.IsNullOrEmpty(localizedPriceString) && localizedPriceString.Length > 1 && (localizedPriceString[0] < '0' || localizedPriceString[0] > '9') && localizedPriceString[1] >= '0' && localizedPriceString[1] <= '9')
		{
			return localizedPriceString[0] + " " + localizedPriceString.Substring(1);
		}
		return localizedPriceString;
	}
}
