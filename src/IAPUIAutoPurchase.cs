using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using FullInspector;

public class IAPUIAutoPurchase : MonoBehaviour
{
    //===============Variables==================
    public IAPAction action = IAPAction.Purchase;
    public string productId = String.Empty;

    private bool __doPurchase;
    private bool _productLocked = true;
    private bool _doClose;

    //===============For Edditor================
    protected bool productLocked
    { 
        get
        {
            if(_productLocked)
                _productLocked = !InAppProducts.instance.GetUnlock(productId);

            return _productLocked;
        }
    }

    //===============Functions==================    
    protected void OnCommandCanExecute(List<IAPAction> actions, bool aCanExecute)
    {
        if(__doPurchase || _doClose) return;

        if(aCanExecute && actions.Contains(action))
        {
            __doPurchase = true;
            Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", action, productId);
        }
    }

    private void OnPurchaseComplete(string a_productId, bool success)
    {
        if(_doClose) return;
        if(productId != a_productId) return;
        
        _doClose = true;
        StartCoroutine(
            MgCoroutineHelper.WaitThenCallback(1.0f,
                                               () =>
        {
                Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, String.Empty);
        }));
    }

    //===============For Override===============
    void Awake()
    {
        if(action != IAPAction.Purchase && action != IAPAction.PurchaseAll) action = String.IsNullOrEmpty(productId) ? IAPAction.PurchaseAll : IAPAction.Purchase;

        if(productLocked)
        {
            Messenger.AddListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
            Messenger.AddListener<String, bool>("mg_iapUIPurchaseComplete", OnPurchaseComplete);
        }
        else
        {
            _doClose = true;
            StartCoroutine(
                       MgCoroutineHelper.WaitThenCallback(3.0f,
                                                          () =>
                       {
                           Messenger.Broadcast<IAPAction, string>("mg_iapUICommand", IAPAction.Close, String.Empty);
                       }));
        }
    }

    void OnDestroy()
    {
        if(Messenger.eventTable.ContainsKey("mg_iapUICmdCanExecute"))
        {
            var del = Messenger.eventTable["mg_iapUICmdCanExecute"];
            if(del != null)
                Messenger.RemoveListener<List<IAPAction>, bool>("mg_iapUICmdCanExecute", OnCommandCanExecute);
        }

        if(Messenger.eventTable.ContainsKey("mg_iapUIPurchaseComplete"))
        {
            var del = Messenger.eventTable["mg_iapUIPurchaseComplete"];
            if(del != null)
                Messenger.RemoveListener<String, bool>("mg_iapUIPurchaseComplete", OnPurchaseComplete);
        }
    }
}
