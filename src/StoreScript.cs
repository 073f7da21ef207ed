/*
 * The app store listener for the six coin packs of the store screen. It keeps its object across
 * scenes and initializes the store once. A completed purchase credits the pack's coins, saves them
 * through the server, marks the player as paying and shows the store again; a failed one only
 * shows the store again.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class StoreScript : MonoBehaviour, IStoreListener
{
    public static StoreScript instance;

    private static readonly string[] coinPacks = { "1000 Coins", "5000 Coins", "15000 Coins", "50000 Coins", "75000 Coins", "100000 Coins" };

    private IStoreController controller;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string pack in coinPacks)
        {
            builder.AddProduct(pack, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyItem(string productId)
    {
        Product product = controller == null ? null : controller.products.WithID(productId);
        if (product != null && product.availableToPurchase)
        {
            controller.InitiatePurchase(product);
        }
        else
        {
            ShowStore();
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        MyDebug.LogWarning("Store initialization failed: " + error);
    }

    // The pack's coins are the number its id starts with: "5000 Coins" gives 5000.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string productId = e.purchasedProduct.definition.id;
        int coins = int.Parse(productId.Split(' ')[0]);
        DatabaseConnectionScript.ins.UpdateInApp(UserData.ins.GetCoins() + coins, productId);
        UserData.ins.AdditiveCoins(coins);
        UserData.I_USE_MONEY = true;
        ShowStore();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        MyDebug.Log("Purchase failed: " + reason);
        ShowStore();
    }

    void ShowStore()
    {
        if (InitializationStoreScript.instance != null)
        {
            InitializationStoreScript.instance.ShowContinut();
        }
    }
}
