using UnityEngine;
using System;
using System.Xml.Serialization;

public class IAPUILinkedLock : MonoBehaviour
{
    //===============Variables==================
    public GameObject lockButton;
    public string productId;

    private bool __unlockProduct;
    
    //===============Functions==================
    private void DoUnlockProductComplete(string p_productId, GameObject p_lockButton)
    {
        if(__unlockProduct) return;

        if(!String.IsNullOrEmpty(productId))
        {
            if(productId == p_productId)
                Destroy(this.gameObject);
        }
        else if(lockButton != null && lockButton == p_lockButton)
            Destroy(this.gameObject);
    }

    void OnEnable()
    {
        DoCheckUnlockProduct();
    }

    private void DoCheckUnlockProduct()
    {
        if(__unlockProduct) return;

        if(!String.IsNullOrEmpty(productId))
        {
            __unlockProduct = InAppProducts.instance.GetUnlock(productId);
            if(__unlockProduct && gameObject != null)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }

    //===============For Override===============
    void Awake()
    {
        Messenger.AddListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProductComplete);

        DoCheckUnlockProduct();
    }

    void OnDestroy()
    {
        if(Messenger.eventTable.ContainsKey("mg_iapUnlockProductComplete"))
            Messenger.RemoveListener<string, GameObject>("mg_iapUnlockProductComplete", DoUnlockProductComplete);
    }
}
