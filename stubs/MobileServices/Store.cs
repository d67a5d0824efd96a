// Stand-in for the mobile services plug-in's in-app store (Google Play billing, StoreKit results), a plain stand-in: no store connects, so nothing is paid.
using System;
using System.Collections.Generic;

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public bool isSuccess;
    public GooglePurchaseTemplate purchase;
}

public class GoogleProductTemplate
{
    public string PriceCurrencyCode;
    public float Price;
}

public class StoreInventory
{
    internal readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();
    internal readonly HashSet<string> owned = new HashSet<string>();

    public bool IsProductPurchased(string sku) { return owned.Contains(sku); }

    // Null until the store has sent that product's details (never, outside a test's TestConnect).
    public GoogleProductTemplate GetProductDetails(string sku) { return products.TryGetValue(sku, out var p) ? p : null; }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public event Action<BillingResult> OnPurchased;
    public event Action<BillingResult> OnConsumed;
    public event Action OnProductsLoaded;

    public StoreInventory Inventory { get; } = new StoreInventory();
    public StoreInventory inventory { get { return Inventory; } }

    // Test only: a Purchase succeeds (and owns the product, so its Consume succeeds too).
    public bool TestPaymentsSucceed { get; set; }

    // The products are named for a store to describe; none connects here, so nothing comes of it.
    public void AddProduct(string sku) { }

    // No store here: it stays unconnected and no products or prices arrive.
    public void Connect() { Console.WriteLine("[store] connect: no store here, not connected"); }

    public void Purchase(string sku)
    {
        bool ok = TestPaymentsSucceed;
        if (ok) Inventory.owned.Add(sku);
        Console.WriteLine("[store] purchase " + sku + (ok ? ": paid (test)" : ": not paid"));
        OnPurchased?.Invoke(Result(ok, sku));
    }

    // Succeeds only for an owned product, which it then removes from the inventory.
    public void Consume(string sku)
    {
        bool ok = Inventory.owned.Remove(sku);
        Console.WriteLine("[store] consume " + sku + (ok ? ": consumed" : ": failed, not owned"));
        OnConsumed?.Invoke(Result(ok, sku));
    }

    static BillingResult Result(bool ok, string sku)
    {
        return new BillingResult { isSuccess = ok, purchase = new GooglePurchaseTemplate { SKU = sku } };
    }

    // Test only: as if the store connected and sent these products' details; raises OnProductsLoaded.
    public void TestConnect(params (string sku, string currency, float price)[] products)
    {
        foreach (var p in products) Inventory.products[p.sku] = new GoogleProductTemplate { PriceCurrencyCode = p.currency, Price = p.price };
        OnProductsLoaded?.Invoke();
    }

    // Test only: the store reports this product as owned (bought, not yet consumed).
    public void TestOwnProduct(string sku) { Inventory.owned.Add(sku); }
}

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSStoreKitResult
{
    public InAppPurchaseState State;
    public string ProductIdentifier;
}
