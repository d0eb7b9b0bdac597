/*
 * Shows a button while an in-app product is locked. A touch asks for the purchase view, or the
 * get-full-version view when IAP is off, optionally behind a parental gate. DoAwake reads the IAP
 * settings, picks the message names for the active mode and checks the unlock state at once. If
 * the product is still locked, it listens for view-close, action-complete and restore messages,
 * and each one re-checks the unlock through DoUnlockProduct. When unlocked, the button announces
 * it, then hides and destroys its own object.
 */
using UnityEngine;
using System;
using FullInspector;

public class IAPUILockButton : ButtonWidgetStd
{
  [InspectorCategory("IAP")]
  [InspectorHeader("Параметры IAP:")]
  [InspectorMargin(16)]
  public string productId;
  [InspectorMargin(12)]
  [InspectorCategory("IAP")]
  public GameObject parentInAppUIView;

  /// <summary>
  /// Does nothing once the product is unlocked or when the caller reports no refresh. Otherwise it
  /// queries the products store; on unlock it broadcasts the product id, hides this object and
  /// destroys it 0.2 s later.
  /// </summary>
  protected virtual void DoUnlockProduct(bool productRefreshed)
  {
    if (__unlockProduct || !productRefreshed)
      return;

    __unlockProduct = _products.GetUnlock(productId);
    if (__unlockProduct)
    {
      Messenger.Broadcast("mg_iapUnlockProductComplete", productId, this.gameObject);
      if (this.gameObject != null)
      {
        this.gameObject.SetActive(false);
        Destroy(this.gameObject, 0.2f);
      }
    }
  }

  private void OnActionComplete(IAPAction command, string a_productId, bool didSucceed, string error)
  {

    if (!this.enabled || !this.gameObject.activeSelf)
      return;

    if (!didSucceed)
      return;

    // A message for another product still counts if purchase-all is available and the id is the
    // purchase-all product. Without purchase-all, any id passes this check.
    if (productId != a_productId)
    {
      if (_products.CanIapPurchaseAll)
      {
        if (a_productId != _products.ProductIdPurchaseAll)
          return;
      }
    }


    // Purchase and close actions are ignored; every other successful action re-checks the unlock
    // state.
    if (command == IAPAction.PurchaseProduct || command == IAPAction.Close)
      return;

    DoUnlockProduct(true);
  }
  
  private void OnIdleRestored(bool checkProductId, string a_productId, bool didSucceed, string error)
  {

    if (!this.enabled || !this.gameObject.activeSelf)
      return;

    if (!didSucceed)
      return;

    // When checkProductId is false, any successful restore re-checks the unlock.
    if (checkProductId && productId != a_productId)
    {
      if (_products.CanIapPurchaseAll)
      {
        if (a_productId != _products.ProductIdPurchaseAll)
          return;
      }
    }

    DoUnlockProduct(true);
  }

  [InspectorCategory("IAP")]
  public bool forceUIContainer = true;

  protected override void DoAwake()
  {
    base.DoAwake();

    __unlockProduct = false;

    _iapSettings = AppSettings.instance.iap;
    _iapEnable = _iapSettings.enabled;
    _beforeCreateUIView = _iapEnable ? "mg_iapBeforeCreateUIView" : "mg_gfvBeforeCreateUIView";
    _cancelCreateUIView = _iapEnable ? "mg_iapCancelCreateUIView" : "mg_gfvCancelCreateUIView";

    _products = InAppProducts.instance;
    DoUnlockProduct(true);

    // An already unlocked product skips the subscriptions and the container fallback.
    if (__unlockProduct)
      return;


    if (_iapEnable)
    {
      Messenger.AddListener<bool>("mg_iapUIViewAfterClose", DoUnlockProduct);
      Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
      Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
    }

    if (parentInAppUIView == null && forceUIContainer)
      parentInAppUIView = AppState.instance.uiContainer;
  }

  void OnEnable()
  {
    if (!__unlockProduct)
      DoUnlockProduct(true);
  }

  private InAppProducts _products;
  private bool __unlockProduct;

  private bool _iapEnable = true;
  private string _beforeCreateUIView = string.Empty;
  private string _cancelCreateUIView = string.Empty;

  private AppSettings.IAPSettings _iapSettings;
  
  public bool DependencyDoTouch()
  {
    if (DoBreakTouch()) return false;
    DoTouch();
    return true;
  }
  protected override bool DoBreakTouch()
  {
    var appState = AppState.instance;
    // A touch is blocked while a UI view is shown, while widgets are locked, once the product is
    // unlocked, or when no product id is set.
    return appState.isShowUIView || appState.lockWidgets || __unlockProduct || string.IsNullOrEmpty(productId);
  }

  /// <summary>
  /// Broadcasts the create-view request only if some listener has registered that event; otherwise
  /// it logs an error. In IAP mode the request carries the product id.
  /// </summary>
  private void DoCreateUIView()
  {
    if (_iapEnable)
    {
      if (Messenger.eventTable.ContainsKey("mg_iapCreateUIView"))
        Messenger.Broadcast("mg_iapCreateUIView", productId, parentInAppUIView);
      else
        Debug.LogError((this.gameObject.name + ":IAPUILockButton: Not config InApp!").AddTime());
    }
    else
    {
      if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView"))
        Messenger.Broadcast("mg_gfvCreateUIView", parentInAppUIView);
      else
        Debug.LogError((this.gameObject.name + ":IAPUILockButton: Not config Get Full Version !").AddTime());
    }
  }
  protected override void DoTouch()
  {
    // The before-create message goes out first. With the parental gate on, passing the gate
    // creates the view and failing it broadcasts the cancel message.
    Messenger.Broadcast(_beforeCreateUIView);
    if (widgetSettings.parentalGate)
      AppState.instance.parentalGateSvc.CreateUIView(
        p => 
        {
          DoCreateUIView();
        },
        r => {
          Messenger.Broadcast(_cancelCreateUIView);
        });
    else
      DoCreateUIView();
  }
  protected override void DoDestroy()
  {
    if (_iapEnable)
    {
      if (Messenger.eventTable.ContainsKey("mg_iapUIViewAfterClose"))
        Messenger.RemoveListener<bool>("mg_iapUIViewAfterClose", DoUnlockProduct);
      if (Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
        Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
      if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
        Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
    }
  }
}
