/// <summary>
/// The Google Play store: the three coin packs, purchases and their consumption. Results go to
/// GameManager, which adds the coins once a pack has been consumed.
/// </summary>
public static class AndroidIAP
{
	public const string stackCoinsID = "speeddasher.stackcoins";
	public const string sackCoinsID = "speeddasher.sackcoins";
	public const string boxCoinsID = "speeddasher.boxcoins";

	public static void init ()
	{
		AndroidInAppPurchaseManager store = AndroidInAppPurchaseManager.Instance;
		store.AddProduct(stackCoinsID);
		store.AddProduct(sackCoinsID);
		store.AddProduct(boxCoinsID);

		// Removed first so that a second init does not hand each result over twice.
		store.OnPurchased -= GameManager.OnAndroidProductPurchased;
		store.OnPurchased += GameManager.OnAndroidProductPurchased;
		store.OnConsumed -= GameManager.OnAndroidProductConsumed;
		store.OnConsumed += GameManager.OnAndroidProductConsumed;
		store.OnProductsLoaded -= GameManager.UpdateAndroidStoreData;
		store.OnProductsLoaded += GameManager.UpdateAndroidStoreData;

		store.Connect();
	}

	public static void purchase (string sku)
	{
		AndroidInAppPurchaseManager.Instance.Purchase(sku);
	}

	public static void consume (string sku)
	{
		AndroidInAppPurchaseManager.Instance.Consume(sku);
	}
}
