using System.Linq;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Real-money purchases over Unity IAP. Every real-money offer and every subscription is a store
/// product named after the offer.
/// </summary>
public class MyIAP : IStoreListener
{
    private static MyIAP _instance;
    private IStoreController controller;
    private bool isInitializing;

    public static MyIAP instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyIAP();
            }
            return _instance;
        }
    }

    public void Init()
    {
        if (controller != null || isInitializing)
        {
            return;
        }
        isInitializing = true;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        OffersCollections offers = ParseObjects.instance.Offers;
        foreach (IndividualOffersCollection list in offers.AutoOfferLists)
        {
            foreach (AutoOffer offer in list.IndividualAutoOffers)
            {
                AddProduct(builder, offer);
            }
        }
        foreach (TimedOffer offer in offers.CommonDateOffers)
        {
            AddProduct(builder, offer);
        }
        foreach (Subscription offer in offers.Subscriptions)
        {
            builder.AddProduct(offer.Name, ProductType.Subscription);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    private static void AddProduct(ConfigurationBuilder builder, Offer offer)
    {
        if (offer.Currency == Currency.REAL)
        {
            builder.AddProduct(offer.Name, ProductType.Consumable);
        }
    }

    /// <summary>
    /// True when the store knows the product and it can be bought.
    /// </summary>
    public bool GetProductIsInit(string productId)
    {
        Product product = controller != null ? controller.products.WithID(productId) : null;
        return product != null && product.availableToPurchase;
    }

    /// <summary>
    /// The store's price text, or an empty string while the product is unknown.
    /// </summary>
    public string GetLocalizedPriceString(string productId)
    {
        return GetProductIsInit(productId) ? controller.products.WithID(productId).metadata.localizedPriceString : string.Empty;
    }

    /// <summary>
    /// Starts the store purchase of the product; its goods come through ProcessPurchase once paid.
    /// </summary>
    public void Buy(string productId)
    {
        if (controller == null)
        {
            Debug.Log("IAP not initialized, cannot buy " + productId);
            return;
        }
        controller.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        isInitializing = false;
        this.controller = controller;
    }

    /// <summary>
    /// A paid offer gives its goods and counts as bought: the running (presented) offer, which the
    /// panel reads; a no-ads offer switches ads off.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        Offer offer = OfferChecker.Instance.PresentedOffers.FirstOrDefault(o => o.Name == id) ?? OfferChecker.Instance.GetOffer(id);
        if (offer != null)
        {
            ShopTemplateActionsItems[] items;
            ShopTemplateActionsMoney[] moneys;
            ShopTemplateActionsPet[] pets;
            OfferChecker.Instance.GetGoodsCollections(offer, out items, out moneys, out pets);
            RewardPanel.Instance.Show(items, moneys, pets, Currency.REAL, new ActionEntityWhereFromOffer { Name = offer.Name });
            OfferChecker.Instance.CheckBuyOffer(offer);
            if (offer.IsNoAds)
            {
                Balance.noAds = true;
            }
            Analytics.OfferStatistic(Currency.REAL.ToString(), offer.Name);
            WorldEvents.OfferBuy();
        }
        WorldEvents.BuyItemEnd();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + product.definition.id + " " + reason);
    }
}
