using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;
using FenleLio.Singletons;
using FenleLio.UI;
using PlayFab;
using PlayFab.ClientModels;

public class IAPManager : SingletonCreate<IAPManager>
{
	public enum ShopItem {
		None,
		SWIPE_IAP_1_PileOfGems,
		SWIPE_IAP_2_BucketOfGems,
		SWIPE_IAP_3_ChestOfGems,
		SWIPE_IAP_4_StarterPack,
		SWIPE_IAP_5_FollowUpPack,
		SWIPE_IAP_6_Weekend1Pack,
		SWIPE_IAP_7_Weekend2Pack,
	}

	private static List<IAPItem> IAPItems = new List<IAPItem>{
		new IAPItem(ShopItem.SWIPE_IAP_1_PileOfGems, "swipe_iap_1_pileofgems"),
		new IAPItem(ShopItem.SWIPE_IAP_2_BucketOfGems, "swipe_iap_2_bucketofgems"),
		new IAPItem(ShopItem.SWIPE_IAP_3_ChestOfGems, "swipe_iap_3_chestofgems"),
		new IAPItem(ShopItem.SWIPE_IAP_4_StarterPack, "swipe_iap_4_starterpack"),
		new IAPItem(ShopItem.SWIPE_IAP_5_FollowUpPack, "swipe_iap_5_followuppack"),
		new IAPItem(ShopItem.SWIPE_IAP_6_Weekend1Pack, "swipe_iap_6_weekend1pack"),
		new IAPItem(ShopItem.SWIPE_IAP_7_Weekend2Pack, "swipe_iap_7_weekend2pack")
	};

	public class IAPItem {
		public ShopItem shopItem;
		public string Identifier;

		public IAPItem (ShopItem shopItem, string Identifier) {
			this.shopItem = shopItem;
			this.Identifier = Identifier;
		}
	}

	static string[] GetProductIDList() {
		string[] ids = new string[IAPItems.Count];
		for (int i = 0; i < ids.Length; i++) {
			ids[i] = IAPItems[i].Identifier;
		}
		return ids;
	}

	public static ShopItem GetShopItemFromID(string itemId) {
		for (int i = 0; i < IAPItems.Count; i++) {
			if (IAPItems[i].Identifier == itemId) {
				return IAPItems[i].shopItem;
			}
		}
		Debug.LogError("Could not find product with id: " + itemId);
		return ShopItem.None;
	}

	public static string GetIDFromShopItem(ShopItem item) {
		for (int i = 0; i < IAPItems.Count; i++) {
			if (IAPItems[i].shopItem == item) {
				return IAPItems[i].Identifier;
			}
		}
		Debug.LogError("Could not find product with id: " + item.ToString());
		return string.Empty;
	}

	public static bool HasShopItem (ShopItem item) {
		if (!IsIABAvailable()) return false;

		string id = GetIDFromShopItem(item);
		foreach (var product in products) {
			if (product.productId == id) {
				return true;
			}
		}

		return false;
	}

	public static string GetPrice(ShopItem item) {
		if (!IsIABAvailable()) return "-";

		string id = GetIDFromShopItem(item);
		foreach (var product in products) {
			if (product.productId == id) {
				return product.price;
			}
		}

		return "-";
	}

	const string androidAPIKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	static List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
	static bool canUseGoogleIAB = false;

	static Action<bool> onInitCompleted;
	static Action<bool, string> purchaseResponse;
	static Action<bool, string> restorePurchaseResponse;
	static Action<ValidateGooglePlayPurchaseResult> validatePurchaseResponse;

	public static bool IsIABAvailable () {
		return ((products != null && products.Count > 0) && canUseGoogleIAB);
	}

	public static void Initialize (Action<bool> initCompleted = null) {
		onInitCompleted = initCompleted;
		SingletonCreate<IAPManager>.Instance.Init();
	}

	void Init () {
		AndroidInit();
	}

	public static void RestorePurchases(Action<bool, string> response = null) {
		restorePurchaseResponse = response;
		if (IsIABAvailable()) {
			GoogleIAB.queryInventory( GetProductIDList() );
		 }
		else {
			Initialize((bool iapAvailable) => {
				if (iapAvailable) {
					RestorePurchases(response);
				} else {
					if (response != null) response(false, "IAB not available");
				}
			});
		}
	}

	public static void BuyItem(ShopItem item, Action<bool, string> response) {
		purchaseResponse = response;
		
		var IAPItem = IAPItems.First(s => s.shopItem == item);
		GoogleIAB.purchaseProduct( IAPItem.Identifier );
	}

	static void BoughtItem(string itemId) {
		var IAPItem = IAPItems.First(s => s.Identifier == itemId);
		
		if (purchaseResponse != null) purchaseResponse(true, IAPItem.Identifier);
		
		switch (IAPItem.shopItem)
		{
			case ShopItem.SWIPE_IAP_1_PileOfGems:
				GameData.GetInstance().playerData.hardCurrency += PlayFabHandler.instance.balancing.shopPrices[14];
				GameAnalyticsManager.GemsAcquired(PlayFabHandler.instance.balancing.shopPrices[14], IAPItem.Identifier);
				break;
			case ShopItem.SWIPE_IAP_2_BucketOfGems:
				GameData.GetInstance().playerData.hardCurrency += PlayFabHandler.instance.balancing.shopPrices[16];
				GameAnalyticsManager.GemsAcquired(PlayFabHandler.instance.balancing.shopPrices[16], IAPItem.Identifier);
				break;
			case ShopItem.SWIPE_IAP_3_ChestOfGems:
				GameData.GetInstance().playerData.hardCurrency += PlayFabHandler.instance.balancing.shopPrices[18];
				GameAnalyticsManager.GemsAcquired(PlayFabHandler.instance.balancing.shopPrices[18], IAPItem.Identifier);
				break;
			case ShopItem.SWIPE_IAP_4_StarterPack:
				GiveGold(PlayFabHandler.instance.balancing.shopPrices[9], IAPItem.Identifier);
				OpenReward(ChestController.ChestType.Magic, true);
				break;
			case ShopItem.SWIPE_IAP_5_FollowUpPack:
				GiveGems(900, IAPItem.Identifier);
				GiveGold(20000, IAPItem.Identifier);
				OpenReward(ChestController.ChestType.SuperMagic);
				break;
			case ShopItem.SWIPE_IAP_6_Weekend1Pack:
				GiveGems(3600, IAPItem.Identifier);
				GiveGold(100000, IAPItem.Identifier);
				OpenReward(ChestController.ChestType.Magic);
				break;
			case ShopItem.SWIPE_IAP_7_Weekend2Pack:
				GiveGems(4500, IAPItem.Identifier);
				GiveGold(100000, IAPItem.Identifier);
				OpenReward(ChestController.ChestType.SuperMagic);
				break;
		}
	}

	static void OpenReward(ChestController.ChestType chestType, bool addHero = false) {
		CanvasController.OpenPanel(Panels.Menu.RewardOpen);
		var rewardOpen = CanvasController.GetPanel<UI_Menu_RewardOpen>();

		var chestObj = GameObject.Instantiate(GameData.GetChest(chestType).gameObject);
		if (rewardOpen != null) {
			rewardOpen.AddChest(chestObj);
			if (addHero) rewardOpen.AddRandomHero();
		}
	}

	static void GiveGems(int amount, string iapItem) {
		GameData.GetInstance().playerData.hardCurrency += amount;
		GameAnalyticsManager.GemsAcquired(amount, iapItem);
	}
	static void GiveGold(int amount, string iapItem) {
		GameData.GetInstance().playerData.softCurrency += amount;
		GameAnalyticsManager.CoinsAcquired(amount, iapItem);
	}

	static void PurchaseFailed(string error) {
		if (purchaseResponse != null) {
			purchaseResponse(false, error);
		}
	}

	/* ANDROID IAP CALLBACKS */
	void AndroidInit() {
		canUseGoogleIAB = false;
		GoogleIAB.init( androidAPIKey );
	}

	void BillingNotSupported (string error) {
		canUseGoogleIAB = false;
		if (onInitCompleted != null) onInitCompleted(false);
		onInitCompleted = null;
	}

	void BillingSupported() {
		canUseGoogleIAB = true;
		if (products != null && products.Count <= 0) {
			GoogleIAB.queryInventory( GetProductIDList() );
		}
		else {
			if (onInitCompleted != null) onInitCompleted(true);
			onInitCompleted = null;
		}
	}

	void ConsumePurchaseFailed (string error) {
		PurchaseFailed(error);
	}

	void ConsumePurchaseSuccess (GooglePurchase purchase) {
		TrackBoughtItem(purchase);

		BoughtItem(purchase.productId);
	}

	void TrackBoughtItem (GooglePurchase purchase) {
		var product = products.Find((item) => {
			return item.productId.Equals(purchase.productId);
		});
		int priceMicro = (int)(product.priceAmountMicros / 10000L);

		GameAnalyticsManager.BoughtItem(product.priceCurrencyCode, priceMicro, GameAnalyticsManager.gemsCurrency,
		                                purchase.productId, GameAnalyticsManager.gemsCartType, purchase.originalJson, purchase.signature);
	}

	void PurchaseFailedAndroid (string error, int errorCode) {
		PurchaseFailed(error);
	}

	bool GooglePurchaseIsGood (GooglePurchase purchase) {
		return purchase != null
			&& !string.IsNullOrEmpty(purchase.originalJson)
			&& !string.IsNullOrEmpty(purchase.signature);
	}

	void ValidateGooglePurchase (GooglePurchase purchase, Action<bool> onValidated) {
		if (!GooglePurchaseIsGood(purchase)) {
			onValidated(false);
			return;
		}
		ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest() {
			ReceiptJson = purchase.originalJson,
			Signature = purchase.signature,
			CurrencyCode = string.Empty,
			PurchasePrice = null
		};
		PlayFabClientAPI.ValidateGooglePlayPurchase(request, (result) => {
			Debug.LogError("good validation google playfab");
			onValidated(true);
		}, (error) => {
			Debug.LogError("bad validation google playfab");
			onValidated(false);
		});
	}

	void PurchaseSuccessAndroid (GooglePurchase purchase) {

		ValidateGooglePurchase(purchase, (good) => {
			if (!good) {
				if (purchaseResponse != null) {
					purchaseResponse(false, "Failed GooglePLay purchase validation");
				}
				return;
			}

			var IAPItem = IAPItems.First(x => x.Identifier == purchase.productId);

			GoogleIAB.consumeProduct(purchase.productId);
		});
	}

	void QueryInventoryFailed (String error) {
		products = null;
		if (onInitCompleted != null) onInitCompleted(false);
		onInitCompleted = null;
	}

	void QueryInventorySuccess(List<GooglePurchase> productList, List<GoogleSkuInfo> skuList) {
		foreach (var product in productList) {
			if (product.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				var item = GetShopItemFromID(product.productId);
#if UNITY_ANDROID
				var pendingPurchase = product;
				ValidateGooglePurchase(pendingPurchase, (good) => {
					if (good) GoogleIAB.consumeProduct(pendingPurchase.productId);
				});
#endif
			}
		}
		products.Clear();
		if (skuList != null) products.AddRange(skuList);
		
		if (onInitCompleted != null) onInitCompleted(true);
		onInitCompleted = null;
		if (restorePurchaseResponse != null) restorePurchaseResponse(true, string.Empty);
		restorePurchaseResponse = null;
	}
	/* END ANDROID IAP CALLBACKS */

	void OnEnable() {
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
		GoogleIABManager.billingSupportedEvent += BillingSupported;

		GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySuccess;

		GoogleIABManager.purchaseFailedEvent += PurchaseFailedAndroid;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessAndroid;

		GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSuccess;
	}


	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupported;
		GoogleIABManager.billingSupportedEvent -= BillingSupported;

		GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailed;
		GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySuccess;

		GoogleIABManager.purchaseFailedEvent -= PurchaseFailedAndroid;
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessAndroid;

		GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSuccess;
	}
}
