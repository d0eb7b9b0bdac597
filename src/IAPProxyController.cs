using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public class IAPProxyController : GlobalSingletonBehaviour<IAPProxyController>
{
    //===============Variables==================
    private string __activeProductId = String.Empty;
    private bool __requestUpdatePurchase = true;
    private bool __didOpen;
    private bool __underRequest;
    private bool __underRestore;
    private bool __underPurchase;

    private CyreDorUIViewMode _iapUIViewMode;
    private GameObject _iapUIViewInstance;

    //===============For Edditor================
    private static List<string> savedIdentifiers { get { return new List<string>(); } }
    
    //===============Functions==================
    private static void UpdateProducts()
    {
        InAppProducts.instance.UpdateBoughtProducts(savedIdentifiers);
    }

    private static void UpdateProduct(string productId)
    {
        InAppProducts.instance.UpdateBoughtProduct(productId);
    }

    private void RequestProducts(string[] productIds)
    {
        if(AppSettings.instance.appInfo.activeAppType == CyreDorType.Sale) __didOpen = true;
        if(__didOpen)
        {
            Messenger.Broadcast<bool>("mg_iapReqProductComplete", __didOpen);
            return;
        }
        
        __didOpen = true;
        __underRequest = false;
        Messenger.Broadcast<bool>("mg_iapReqProductComplete", __didOpen);
    }

    private void RestoreProducts()
    {
        if(__underRestore || __underRequest) return;

        __underRestore = true;

        IEnumerator<string> e = InAppProducts.instance.GetInAppProductIds().GetEnumerator();
        while(e.MoveNext())
        {
            string productId = e.Current;
            UpdateProduct(productId);
        }
        
        if(__underRestore)
        {
            __underRestore = false;
            if(Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
                Messenger.Broadcast<IAPAction, string, bool, string>("mg_iapActionComplete", IAPAction.Restore, String.Empty, true, "forceFlag");
        }
    }

    private void PurchaseNCP(string productId)
    {
        UpdateProduct(productId);
        
        if(Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
            Messenger.Broadcast<IAPAction, string, bool, string>("mg_iapActionComplete", IAPAction.Purchase, productId, true, String.Empty);
    }

    private void OnRequestProductData()
    {
        RequestProducts(InAppProducts.instance.GetInAppProductIds().ToArray());
    }

    private void OnCreateUIView(string activeProductId, GameObject parentUIView)
    {
        bool didShow = false;
        if(CreateInAppUIView(activeProductId, parentUIView))
        {
            __activeProductId = activeProductId;
            didShow = true;
        }

        Messenger.Broadcast<bool>("mg_iapShowUIView", didShow);
    }

    private void OnCloseUIView(bool refreshBoughtProducts)
    {
        CloseInAppUIView(refreshBoughtProducts);
    }

    private void OnAction(IAPAction cmd, string productId)
    {
        if(__underRestore || __underPurchase || __underRequest || !__didOpen) return;

        switch(cmd)
        {
        case IAPAction.Restore:
            RestoreProducts();
            break;
        
        case IAPAction.Purchase:
            PurchaseNCP(__activeProductId);
            break;
        
        case IAPAction.PurchasePick:
            PurchaseNCP(productId);
            break;

        case IAPAction.PurchaseAll:
            if(InAppProducts.instance.CanIapPurchaseAll) PurchaseNCP(InAppProducts.instance.ProductIdPurchaseAll);
            break;
        }
    }

    private void ResetState()
    {
        __underRestore = false;
        __underPurchase = false;
    }

    //===============For Override===============
    protected override void DoAwake()
    {
        base.DoAwake();

        ResetState();
        UpdateProducts();

        Messenger.AddListener("mg_iapReqProduct",           OnRequestProductData);
        Messenger.AddListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
        Messenger.AddListener<bool>              ("mg_iapCloseUIView",  OnCloseUIView);
        Messenger.AddListener<IAPAction, string> ("mg_iapAction",       OnAction);
    }

    protected override void DoDestroy()
    {
        if(Messenger.eventTable.ContainsKey("mg_iapReqProduct"))
            Messenger.RemoveListener("mg_iapReqProduct", OnRequestProductData);

        if(Messenger.eventTable.ContainsKey("mg_iapCreateUIView"))
            Messenger.RemoveListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);

        if(Messenger.eventTable.ContainsKey("mg_iapCloseUIView"))
            Messenger.RemoveListener<bool>("mg_iapCloseUIView", OnCloseUIView);

        if(Messenger.eventTable.ContainsKey("mg_iapAction"))
            Messenger.RemoveListener<IAPAction, string>("mg_iapAction", OnAction);

        //Update "registred" purchases
        var iapProducts = InAppProducts.instance;
        int boughtProducts = iapProducts.GetCountBoughtProducts();
        if (PlayerPrefs.GetInt("iapBoughtProduct", 0) != boughtProducts)
        {
            var productId = String.Empty;
            var iapFlag = 0;
            IEnumerator<string> e = iapProducts.GetInAppProductIds().GetEnumerator();
            while(e.MoveNext())
            {
                productId = e.Current;
                iapFlag = iapProducts.GetUnlock(productId) ? 1 : 0;
                PlayerPrefs.SetInt(productId, iapFlag);
            }

            PlayerPrefs.SetInt("iapBoughtProduct", boughtProducts);
            PlayerPrefs.Save();
        }
        
        base.DoDestroy();
    }

    //===============Overridable================
    void Start()
    {
        OnRequestProductData();
    }

    //===============Get | Set==================
    public CyreDorUIViewMode iapUIViewMode { get { return _iapUIViewMode; } }

    private bool CreateInAppUIView(string productId, GameObject parentUIView)
    {
        AppSettings appSettings = AppSettings.instance;
        if(appSettings.appInfo.activeAppType == CyreDorType.Full &&
           SysUtilsProxy.AppIsInstalled(appSettings.appInfo.GetFullVersionAppUrl()))
        {
            Messenger.Broadcast<FVTAction>("mg_fvtAction", FVTAction.CreateUIView);
            return false;
        }

        if(_iapUIViewInstance != null ||
           _iapUIViewMode != CyreDorUIViewMode.Unknown) return false;

        var uriPrefabs = AppSettings.instance.iap.uriPrefabs;
        string resUri = uriPrefabs.SafeGetByDefKey<CyreDorUILang, string>(AppState.instance.currentLang,
                                                                          AppSettings.instance.ui.defaultLang);

        GameObject tpl = Resources.Load(resUri) as GameObject;
        if(tpl == null) return false;

        _iapUIViewInstance = GameObject.Instantiate(tpl) as GameObject;

        _iapUIViewMode = AppSettings.instance.iap.uiViewMode;
        AppState.instance.uiViewMode |= _iapUIViewMode;

        _iapUIViewInstance.name = tpl.name;
        if(parentUIView)
        {
            _iapUIViewInstance.transform.parent = parentUIView.transform;
            _iapUIViewInstance.transform.localPosition = tpl.transform.localPosition;
            _iapUIViewInstance.transform.localScale = tpl.transform.localScale;
        }

        __activeProductId = productId;

        return true;
    }

    private bool __isclosing;
    private void CloseInAppUIView(bool refreshedPurchases)
    {
        if (__isclosing) return;
        __isclosing = true;

        if(!gameObject.activeSelf) gameObject.SetActive(true);
        Messenger.Broadcast<bool>("mg_iapUIViewBeforeClose", refreshedPurchases);

        var appSettings = AppSettings.instance.iap;
        StartCoroutine (
            MgCoroutineHelper.WaitThenCallback(
            appSettings.timeWaitBeforeClose,
            () => {
                RealaseInAppUIView();
                Messenger.Broadcast<bool>("mg_iapUIViewAfterClose", refreshedPurchases);
                __isclosing = false;
            }
        )); 
    }

    private bool RealaseInAppUIView()
    {
        ResetState();

        var appState = AppState.instance;
        appState.uiViewMode &= ~_iapUIViewMode;

        var visibleMap = (_iapUIViewMode == CyreDorUIViewMode.Unknown);
        _iapUIViewMode = CyreDorUIViewMode.Unknown;

        if(_iapUIViewInstance != null)
        {
            UnityEngine.Object.Destroy(_iapUIViewInstance);
            _iapUIViewInstance = null;
        }

        return visibleMap;
    }
}
