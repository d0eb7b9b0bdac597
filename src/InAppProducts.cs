/*
 * Holds the in-app product list as a settings asset loaded per platform and store, and answers
 * whether a product is unlocked. Products live in a serialized list that is mirrored in a
 * dictionary keyed by productId, and the instance getter rebuilds that dictionary on every access.
 * The dictionary holds the same ProductInfo objects as the list, so purchase flags survive a
 * rebuild. Purchase flags are not serialized; they are set at runtime through UpdateBoughtProduct
 * or UpdateBoughtProducts, and an optional purchase-all product marks every entry bought.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class InAppProducts : BaseScriptableObject<FullSerializerSerializer>
{
    const string assetName = "InAppProducts";
    const string subPath = "Settings/";

    private static InAppProducts _instance;
    private Dictionary<string, ProductInfo> _productsDic;

    [InspectorOrder(1.0), InspectorMargin(20), InspectorHeader("Список единичных продуктов"),
     SerializeField, ShowInInspector]
    List<ProductInfo> _products = new List<ProductInfo>();

    [InspectorOrder(2.0), ShowInInspector, SerializeField,
        InspectorComment(CommentType.Warning, "Оптовая покупка через InApp")]
    bool _canIapPurchaseAll;

    [InspectorOrder(2.5), InspectorMargin(20), InspectorShowIf("_canIapPurchaseAll"),
        InspectorHeader("ProductId оптововой покупки (купить все)"),
        SerializeField, ShowInInspector]
    string _productIdPurchaseAll = string.Empty;

    [InspectorOrder(3.0), InspectorMargin(12), InspectorDivider,
        InspectorTooltip("Мин. свободное место(Mb) на устройстве, необходимое для запуска диалога встроеных покупок!")]
    public int minFreeSpace = 15;

    public static InAppProducts instance
    {
        get
        {
            if (_instance == null)
            {
                // The asset name gets a platform and store suffix from PrjSettings, so each
                // platform and store pair loads its own asset.
                _instance = MgUnityHelper.CreateFromResources<InAppProducts>(subPath, PrjSettings.GetAssetNameToActivePlatform(assetName));
            }

            _instance._InitCache();

            return _instance;
        }
    }

    [System.Obsolete("use InAppProducts.instance")]
    public static InAppProducts Instance
    {
        get { return InAppProducts.instance; }
    }

    public bool CanIapPurchaseAll
    {
        get { return _canIapPurchaseAll; }
    }

    public string ProductIdPurchaseAll
    {
        get { return _productIdPurchaseAll; }
    }

    void _InitCache()
    {
        var count = _products.Count;
        _productsDic = new Dictionary<string, ProductInfo>(count);

        for (int i = 0; i < count; ++i)
        {
            // Add throws on a repeated productId, so the ids in _products must be unique.
            _productsDic.Add(_products[i].productId, _products[i]);
        }
    }

    public bool GetUnlock(string productId)
    {
        // A FULL app type unlocks every id, null or unknown ones included; free products are
        // unlocked without a purchase.
        if (AppSettings.instance.appInfo.activeAppType == CyreDorType.FULL)
        {
            return true;
        }

        if (string.IsNullOrEmpty(productId))
        {
            return false;
        }

        ProductInfo info;
        if (_productsDic.TryGetValue(productId, out info))
        {
            return info.isFree || info.isBought;
        }

        return false;
    }

    [System.Serializable]
    protected class ProductInfo
    {
        public string productId;
        [InspectorTooltip("Если isFree, ТО ПРОДУКТ НЕ РЕГИСТРИРУЕМ в iTunesConnect или GooglePlay!")]
        public bool isFree;
        [System.NonSerialized, InspectorHidePrimary]
        public bool isBought;
    }

    List<string> __iapProductIds;

    public List<string> GetInAppProductIds()
    {
        if (__iapProductIds == null)
        {
            __iapProductIds = new List<string>(_products.Count);
        }

        // The list is filled once and then reused. If the settings produce no ids, it stays empty
        // and is rebuilt on every call.
        if (__iapProductIds.Count < 1)
        {
            if (_canIapPurchaseAll && !string.IsNullOrEmpty(_productIdPurchaseAll))
            {
                // The purchase-all id comes first, followed by every non-free product; free
                // products are left out.
                __iapProductIds.Add(_productIdPurchaseAll);
            }

            if (_products != null)
            {
                foreach (var item in _products)
                {
                    if (!item.isFree)
                    {
                        __iapProductIds.Add(item.productId);
                    }
                }
            }
        }

        // A copy is returned so callers can't change the cached list.
        return new List<string>(__iapProductIds);
    }

    public void UpdateBoughtProduct(string productId)
    {
        if (_products == null)
        {
            return;
        }

        if (_canIapPurchaseAll && !string.IsNullOrEmpty(_productIdPurchaseAll) && productId == _productIdPurchaseAll)
        {
            for (int i = 0; i < _products.Count; ++i)
            {
                // Buying the purchase-all product marks every entry, free ones included;
                // ProductInfo is a class, so the dictionary sees the change too.
                _products[i].isBought = true;
            }
        }
        else
        {
            ProductInfo info;
            if (_productsDic.TryGetValue(productId, out info))
            {
                info.isBought = true;
            }
        }
    }

    public int GetCountBoughtProducts()
    {
        int cnt = 0;
        for (int i = 0; i < _products.Count; ++i)
        {
            if (_products[i].isBought)
            {
                cnt++;
            }
        }
        return cnt;
    }

    public void UpdateBoughtProducts(List<string> productIds)
    {
        if (_products == null)
        {
            return;
        }

        // When the purchase-all id is in the list, every product is marked and the other ids are
        // not checked. Otherwise each product whose id appears in the list is marked, and ids not
        // in _products are ignored.
        if (_canIapPurchaseAll && !string.IsNullOrEmpty(_productIdPurchaseAll) && productIds.Exists(p => p == _productIdPurchaseAll))
        {
            UpdateBoughtProduct(_productIdPurchaseAll);
        }
        else
        {
            foreach (var item in _products)
            {
                if (productIds.Exists(p => p == item.productId))
                {
                    item.isBought = true;
                }
            }
        }
    }
}
