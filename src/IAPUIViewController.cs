using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

[DisallowMultipleComponent]public class IAPUIViewController : MonoBehaviour
{
    //===============Variables==================
    public GameObject  textIAPMessage;
    private TextMesh       _text;

    [NonSerialized]
    private Dictionary <CyreDorUILang, string[]> _textMessages = new Dictionary <CyreDorUILang, string[]>()
    {
        { CyreDorUILang.RU,
            new string[] { "Подключение к Google Play!\r\nПожалуйста, подождите...",
                           "Не удается подключиться к Google Play!\r\nУбедитесь, что Ваше сетевое соединение активно,\r\nи повторите попытку",
                           "На устройстве недостаточно\r\nсвободного места для загрузки\r\nинформации о IN-APP PURCHASES!",
                           "Пожалуйста, подождите...",
                           "ПОКУПКА ПРЕРВАНА! ",
                           "Обновление покупок..."
            }
        },

        { CyreDorUILang.EN,
            new string[] { "Connecting to Google Play!\r\nPlease wait...",
                           "Cannot connect to Google Play!\r\nPlease check your internet connection\r\nand try again!",
                           "THE DEVICE DOES NOT HAVE\r\nENOUGH FREE SPACE FOR DOWNLOADING\r\nIN-APP PURCHASES INFORMATION!",
                           "Please wait...",
                           "PURCHASES CANCELED! ",
                           "Updating purchases..."
            }
        }
    };
    private string[] _curTextMessages;

    private bool _didOpen;
    private bool _inProcess;
    private bool _didRefreshing;
    private bool _isClosing;

    //===============For Edditor================
    private void UpdateTextMessage(int textMessageId)
    {
        if(_text)
        {
            _text.text = String.Empty;
            if(textMessageId >= 0 && textMessageId < _curTextMessages.Length)
            {
                _text.text = _curTextMessages[textMessageId];
            }
        }
    }

    private void AutoClose(int textMessageId = 1, float waitTime = 3)
    {
        UpdateTextMessage(textMessageId);

        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>()
                                                            {
                                                                IAPAction.Purchase,
                                                                IAPAction.PurchaseAll,
                                                                IAPAction.PurchaseFull,
                                                                IAPAction.Restore,
                                                                IAPAction.Close
                                                            }, false);

        StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitTime, 
                                                         (Action)(
                                                         () => { this.DoClose(); })));
    }

    //===============Functions==================
    private void OnRequestProductComplete (bool didSucceed)
    {
        _inProcess = false;
        _didOpen = didSucceed;
        if(didSucceed)
        {
            if(_text) _text.text = String.Empty;
            Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", new List<IAPAction>()
                                                                    {
                                                                        IAPAction.Purchase,
                                                                        IAPAction.PurchaseAll,
                                                                        IAPAction.Restore
                                                                    }, true);
        }
        else
        {
            AutoClose();
        }
    }

    private void OnActionComplete (IAPAction action, string productId, bool didSucceed, string error)
    {
        switch(action)
        {
        case IAPAction.Restore:
            _inProcess = false;
            _didRefreshing = true;
            if(_text) _text.text = String.Empty;
            DoClose();
            break;

        case IAPAction.Purchase:
        case IAPAction.PurchaseAll:
        case IAPAction.PurchasePick:
            _inProcess = false;
            if(didSucceed)
            {
                _didRefreshing = didSucceed;
                if(_text) _text.text = String.Empty;
                DoClose();
            }
            else
            {
                UpdateTextMessage(4);
                if(_text) _text.text += "\r\n" + error;
                Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", 
                                                           new List<IAPAction>()
                                                           {
                                                               IAPAction.Purchase,
                                                               IAPAction.PurchaseAll,
                                                               IAPAction.PurchaseFull,
                                                               IAPAction.Restore,
                                                               IAPAction.Close
                                                           }, true);
                Messenger.Broadcast<string, bool>("mg_iapUIPurchaseComplete", productId, false);
            }
            break;
        }
    }

    private void OnUICommand(IAPAction action, string productId)
    {
        if(_inProcess && action != IAPAction.Close) return;

        switch(action)
        {
        case IAPAction.Close:
            DoClose();
            break;

        case IAPAction.Restore:
        case IAPAction.Purchase:
        case IAPAction.PurchaseAll:
        case IAPAction.PurchasePick:
            DoAction(action, productId);
            break;

        default:
            Debug.LogError(MgUnityExtension.AddTime("IAPUIViewController:OnUICommandAction: not supported command: ") + action);
            break;
        }
    }

    private void DoClose()
    {
        if(_isClosing) return;
        _isClosing = true;

        UpdateTextMessage(5);

        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute",
                                                    new List<IAPAction>()
                                                    {
                                                        IAPAction.Purchase,
                                                        IAPAction.PurchaseAll,
                                                        IAPAction.PurchaseFull,
                                                        IAPAction.Restore,
                                                        IAPAction.Close
                                                    }, false);

        StartCoroutine (
            MgCoroutineHelper.WaitThenCallback(
            5,
            ()=> {
                    if(Messenger.eventTable.ContainsKey("mg_iapCloseUIView"))
                    {
                        Messenger.Broadcast<bool>("mg_iapCloseUIView", _didRefreshing);
                    }
            })); 
    }

    private void DoAction(IAPAction action, string productId)
    {
        if(!_didOpen || _inProcess || _isClosing) return;

        _inProcess = true;

        UpdateTextMessage(3);

        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute", 
                                                    new List<IAPAction>()
                                                    {
                                                        IAPAction.Purchase,
                                                        IAPAction.PurchaseAll,
                                                        IAPAction.PurchaseFull,
                                                        IAPAction.Restore
                                                    }, false);

        Messenger.Broadcast<IAPAction, string>("mg_iapAction", action, productId);
    }

    //===============For Override===============
    void Awake()
    {
        //Local subscriptions
        Messenger.AddListener<bool>                ("mg_iapReqProductComplete",  OnRequestProductComplete);
        Messenger.AddListener<IAPAction, string, bool, string> ("mg_iapActionComplete", OnActionComplete);
        Messenger.AddListener<IAPAction, string> ("mg_iapUICommand", OnUICommand);

        if(textIAPMessage == null) textIAPMessage = this.gameObject.FindChild("TextIAPMessage");
        if(textIAPMessage) _text = textIAPMessage.GetComponent<TextMesh>();

        _curTextMessages = _textMessages.SafeGetByDefKey(AppState.instance.currentLang,
                                                            AppSettings.instance.ui.defaultLang);
    }

    void Start()
    {
        UpdateTextMessage(0);
        _didRefreshing = false;
        _inProcess = false;
        _isClosing = false;

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            AutoClose();
            return;
        }
        
        if(SysUtilsProxy.freeDiskSpace < InAppProducts.instance.minFreeSpace)
        {
            AutoClose(2, 5);
            return;
        }

        Messenger.Broadcast<List<IAPAction>, bool>("mg_iapUICmdCanExecute",
                                                    new List<IAPAction>()
                                                    {
                                                        IAPAction.PurchaseFull,
                                                        IAPAction.Close
                                                    }, true);
        
        _inProcess = true;
        _didOpen = false;

        Messenger.Broadcast("mg_iapReqProduct");
    }

    void OnDestroy()
    {
        //Remove subscriptions
        if(Messenger.eventTable.ContainsKey("mg_iapReqProductComplete"))
            Messenger.RemoveListener<bool>("mg_iapReqProductComplete", OnRequestProductComplete);

        if(Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
            Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);

        if(Messenger.eventTable.ContainsKey("mg_iapUICommand"))
            Messenger.RemoveListener<IAPAction, string>("mg_iapUICommand", OnUICommand);
    }
}
