using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using FullInspector;

public class IAPUICommandButton : ButtonWidgetStd
{
    //===============Variables==================
    [InspectorHeader("Параметры IAP:")]
    [InspectorMargin(16)]

    [InspectorCategory("IAP")]
    public IAPAction action;

    [InspectorShowIf("isPickProduct")]
    [InspectorCategory("IAP")]
    public string productId = String.Empty;

    [InspectorShowIf("isPickProduct")]
    [InspectorCategory("IAP")]
    public bool checkIdleUnlockProduct;
    private bool __unlockProduct;
    
    //===============For Edditor================
    private bool isPickProduct {
        get {
            return action == IAPAction.PurchasePick;
        }
    }
    
    //===============Functions==================
    protected void DoCheckUnlockProduct()
    {
        if(__unlockProduct) return;

        __unlockProduct = InAppProducts.instance.GetUnlock(productId);
        if(__unlockProduct && gameObject != null)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    protected virtual void OnCommandCanExecute(List<IAPAction> actions, bool aCanExecute)
    {
        if(actions.Contains(action)) widgetSettings.canExecute = aCanExecute;
    }

    private void OnIdleRestored (bool checkProductId, string a_productId, bool didSucceed, string error)
    {
        if(!didSucceed || checkProductId && productId != a_productId) return;
        if(!enabled || !gameObject.activeSelf) return;
        
        DoCheckUnlockProduct();
    }

    //===============For Override===============
    protected override bool DoBreakTouch()
    {
        bool breakTouch = !widgetSettings.canExecute;
        if(action != IAPAction.Close) breakTouch |= AppState.instance.lockWidgets;

        return breakTouch;
    }
    
    protected override void DoTouch()
    {
        switch(action)
        {
        case IAPAction.Close:
            Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, String.Empty);
            break;

        case IAPAction.PurchaseFull:
            if(widgetSettings.parentalGate)
            {
                AppState.instance.parentalGateSvc.CreateUIView((p) => {
                    Application.OpenURL(AppSettings.instance.appInfo.GetFullVersionUri());
                    Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, String.Empty);
                });
            }
            else
            {
                Application.OpenURL(AppSettings.instance.appInfo.GetFullVersionUri());
                Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, String.Empty);
            }
            break;

        default:
            if(widgetSettings.parentalGate)
            {
                AppState.instance.parentalGateSvc.CreateUIView((p) => {
                    Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, productId);
                });
            }
            else
            {
                Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, productId);
            }
            break;
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        if(action == IAPAction.PurchaseAll && !InAppProducts.instance.CanIapPurchaseAll)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            return;
        }

        if(action == IAPAction.PurchasePick)
        {
            DoCheckUnlockProduct();
            if (checkIdleUnlockProduct)
            {
                Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
            }
        }
        else
        {
            widgetSettings.canExecute = false;
        }

        Messenger.AddListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
    }

    protected override void DoDestroy()
    {
        if(Messenger.eventTable.ContainsKey("mg_iapUICmdCanExecute"))
            Messenger.RemoveListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);

        if(action == IAPAction.PurchasePick && checkIdleUnlockProduct && Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
            Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
    }
}
