/*
 * Runs a content-selection screen. On the first Update it maps each entry of a fixed table to a
 * button under "MainSceneObject", then unlocks the buttons whose in-app product is owned or whose
 * pack flag in PlayerPrefs is set. Clicks arrive through the Messenger "ButtonClicked" event. A
 * Lock-group button opens a purchase or full-version view, and any other mapped button starts
 * GoToScene, which unhooks the listeners, plays a transition, broadcasts "SetNewScene" and logs an
 * analytics event. Escape or "GoToPreviousLevel" return to the main scene, and IAP callbacks
 * re-run CheckProducts so a purchase unlocks buttons in place.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using EngineObjects;

public class ButtonReactions_Select_Content : MonoBehaviour
{
    /// <summary>
    /// Per-pack flags read from PlayerPrefs in Awake, keyed by the first word of each
    /// correspondence entry; a true value makes UnlockSavePack unlock that button.
    /// </summary>
    private Dictionary<string, bool> _lockPackBools;

    public static bool setLongDelay;
    /// <summary>
    /// Static, so the last scene chosen by GoToScene stays readable after this component is
    /// destroyed.
    /// </summary>
    public static string currentScaneName = string.Empty;

    /// <summary>
    /// False until Update has built iconButtons and productButtons; Awake subscribes earlier, so
    /// the handlers check this flag and do nothing before setup.
    /// </summary>
    private bool listenerAdded = false;

    /// <summary>
    /// Maps each in-app product id to its GetUnlock result; it is rebuilt from scratch on every
    /// CheckProducts call.
    /// </summary>
    private Dictionary<string, bool> permissions;
    /// <summary>
    /// Keyed by product name (the first word of a correspondence entry). It holds the same
    /// ButtonInfo instances as productButtons, so FullProdName set through one is seen through the
    /// other.
    /// </summary>
    private Dictionary<string, ButtonInfo> iconButtons;
    /// <summary>
    /// Keyed by the button GameObject's name (the second word of a correspondence entry).
    /// </summary>
    private Dictionary<string, ButtonInfo> productButtons;
    private bool _iapEnabled;
    private class ButtonInfo
    {
        public string BtnName;
        public string ProdName;
        public GameObject gObj;
        public ButtonObjParams btn;
        /// <summary>
        /// Full store id written by CheckProducts; it stays null when no product id ends in
        /// ProdName, and then a locked click does nothing.
        /// </summary>
        public string FullProdName;
    }

    /// <summary>
    /// Each entry is "ProdName ChildName" split on its single space. For example, "Sea SEA" gives
    /// ProdName "Sea" and looks up a child named "SEA". The second word must name a child of
    /// MainSceneObject and match a case in ReactionsProcessor, and the first must be a key that
    /// Awake adds to _lockPackBools.
    /// </summary>
    string[] correspondence = { "Home DOM", "Sea SEA", "Meadow BUGS", "Figures FIGURU", "Fruits FRUKTU", "Colors CVETA" };

    /// <summary>
    /// Goes back to EngineConfig.mainScene. If that is a start menu and the device is online,
    /// counterOffer 1 switches it to "Menu_Start_1" and 2 to "Menu_Start_2"; any other value keeps
    /// it. Setting activatebuttons makes GoToScene re-enable the interface buttons.
    /// </summary>
    void InterfaceReactions()
    {
        if (!listenerAdded)
            return;
        GameObject engineGO = GameObject.Find("Engine");
        EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.GameTypeSelector;
        EngineScript.levelsChangeDirection = false;
        activatebuttons = true;
        if (EngineConfig.mainScene == "Menu_Start" || EngineConfig.mainScene == "Menu_Start_1" || EngineConfig.mainScene == "Menu_Start_2")
        {
            if (Application.internetReachability != NetworkReachability.NotReachable && EngineScript.counterOffer != 0)
            {
                if (EngineScript.counterOffer == 1)
                    EngineConfig.mainScene = "Menu_Start_1";
                else if (EngineScript.counterOffer == 2)
                    EngineConfig.mainScene = "Menu_Start_2";
            }
        }
        StartCoroutine(GoToScene(EngineConfig.mainScene, null, SceneMoverObj.MovingDirection.Right));
    }

    /// <summary>
    /// Drops clicks before setup, during a transition, or with no GameObject.
    /// </summary>
    void ReactionsProcessor(ButtonObjParams btnObj)
    {
        if (!listenerAdded)
            return;
        if (__goingToScene)
            return;
        if (btnObj == null)
            return;
        if (btnObj.gObj == null)
            return;

        // Lock buttons are looked up by object name, so the clicked object must be one of the
        // mapped buttons. Locking all groups keeps other buttons inert while the purchase view is
        // open.
        if (btnObj.ButtonGroupType == EngineObjects.ButtonGroupType.Lock)
        {
            string prodName = productButtons[btnObj.gObj.name].FullProdName;
            if (!string.IsNullOrEmpty(prodName))
            {
                DoCreateUIView(prodName);
                EngineObjects.ButtonsGroup.LockAllGroups();
            }
            return;
        }

        EngineScript.SceneDescriptor.GameType = EnumLibrary.ScreenType.Gameplay;
        EngineObjects.ButtonsGroup.LockAllGroups();
        // Each case flags levelsChangeDirection and slides left into the scene named like the
        // button.
        switch (btnObj.gObj.name)
        {
            case "DOM":
                EngineScript.levelsChangeDirection = true;
                StartCoroutine(GoToScene("DOM", btnObj.gObj, SceneMoverObj.MovingDirection.Left));
                break;

            case "FRUKTU":
                EngineScript.levelsChangeDirection = true;
                StartCoroutine(GoToScene("FRUKTU", btnObj.gObj, SceneMoverObj.MovingDirection.Left));
                break;

            case "FIGURU":
                EngineScript.levelsChangeDirection = true;
                StartCoroutine(GoToScene("FIGURU", btnObj.gObj, SceneMoverObj.MovingDirection.Left));
                break;

            case "SEA":
                EngineScript.levelsChangeDirection = true;
                StartCoroutine(GoToScene("SEA", btnObj.gObj, SceneMoverObj.MovingDirection.Left));
                break;

            case "CVETA":
                EngineScript.levelsChangeDirection = true;
                StartCoroutine(GoToScene("CVETA", btnObj.gObj, SceneMoverObj.MovingDirection.Left));
                break;

            case "BUGS":
                EngineScript.levelsChangeDirection = true;
                StartCoroutine(GoToScene("BUGS", btnObj.gObj, SceneMoverObj.MovingDirection.Left));
                break;
        }


    }

    /// <summary>
    /// Re-reads ownership only when the caller reports that products were refreshed.
    /// </summary>
    protected virtual void OnUnlockProduct(bool productRefreshed)
    {
        if (!productRefreshed)
            return;

        CheckProducts();
    }

    /// <summary>
    /// Only a successful Restore or Purchase triggers a refresh; other actions and failures are
    /// ignored.
    /// </summary>
    private void OnActionComplete(IAPAction command, string a_productId, bool didSucceed, string error)
    {
        if (!didSucceed)
        {
            return;
        }

        if (command == IAPAction.Restore || command == IAPAction.Purchase)
        {
            OnUnlockProduct(true);
        }
    }
    /// <summary>
    /// Any successful idle restore refreshes, whatever checkProductId says.
    /// </summary>
    private void OnIdleRestored(bool checkProductId, string a_productId, bool didSucceed, string error)
    {
        if (!didSucceed)
        {
            return;
        }
        OnUnlockProduct(true);
    }

    /// <summary>
    /// For each pack flagged in _lockPackBools, hides every child of its button and moves it to the
    /// Common group, so ReactionsProcessor takes the navigation path instead of the lock path.
    /// </summary>
    private void UnlockSavePack()
    {
        if (!listenerAdded)
            return;

        foreach (var item in iconButtons)
        {
            if (_lockPackBools[item.Key])
            {
                var b = item.Value;

                foreach (Transform child in b.gObj.transform)
                {
                   child.gameObject.SetActive(false);
                }

                b.btn.ButtonGroupType = ButtonGroupType.Common;
            }
        }
    }

    /// <summary>
    /// Takes the last dot-separated segment of each product id as the button key; for example,
    /// "a.b.Sea" selects "Sea". Ids with no matching button are skipped.
    /// </summary>
    private void CheckProducts()
    {
        if (!listenerAdded)
            return;

        var keys = InAppProducts.instance.GetInAppProductIds();
        permissions = new Dictionary<string, bool>();
        var inAppProducts = InAppProducts.instance;
        foreach (var key in keys)
        {
            bool bNotExpense = inAppProducts.GetUnlock(key);
            permissions.Add(key, bNotExpense);

            string[] s = key.Split(".".ToCharArray());
            string name = s[s.Length - 1];
            if (!iconButtons.ContainsKey(name))
                continue;
            var iB = iconButtons[name];

            var info = productButtons[iB.BtnName];
            // The id is stored even when not yet owned, so a locked click can open the store view
            // for this exact product.
            info.FullProdName = key;

            if (bNotExpense)
            {
                foreach (Transform child in iB.gObj.transform)
                {
                   child.gameObject.SetActive(false);
                }

                iB.btn.ButtonGroupType = ButtonGroupType.Common;
            }
        }
    }

    /// <summary>
    /// With IAP enabled, the product id is sent to the purchase view; otherwise the full-version
    /// view is opened without an id. If nothing is subscribed to the event, only an error is
    /// logged.
    /// </summary>
    private void DoCreateUIView(string productId)
    {
        GameObject container = AppState.instance.uiContainer;
        bool b = AppSettings.instance.iap.enabled;
        if (b)
        {
            if (Messenger.eventTable.ContainsKey("mg_iapCreateUIView"))
            {
                Messenger.Broadcast("mg_iapCreateUIView", productId, container);
            }
            else
            {
                Debug.LogError((gameObject.name + ":IAPUILockButton: Not config InApp!").AddTime());
            }
        }
        else
        {
            if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView"))
            {
                Messenger.Broadcast("mg_gfvCreateUIView", container);
            }
            else
            {
                Debug.LogError((gameObject.name + ":IAPUILockButton: Not config Get Full Version !").AddTime());
            }
        }
    }

    /// <summary>
    /// After one second it plays the game-name sound and unlocks all groups, which releases the
    /// lock taken in the first Update.
    /// </summary>
    IEnumerator PlayNameSound()
    {
        yield return new WaitForSeconds(1f);
        SoundObject.PlaySound("ObjectsInfo/" + ButtonReactions_Menu_Start.gameNameSound, 1f, 1f, false, false);
        EngineObjects.ButtonsGroup.UnlockAllGroups();
    }

    /// <summary>
    /// Set when a transition starts; ReactionsProcessor ignores clicks while it is true.
    /// </summary>
    private bool __goingToScene;

    /// <summary>
    /// Unsubscribes first so that no further clicks or back events reach this component
    /// mid-transition. It waits 0.4 s for the main scene, bounces gObj and waits 0.4 s when gObj is
    /// given, and otherwise does not wait.
    /// </summary>
    IEnumerator GoToScene(string sceneName, GameObject gObj = null, SceneMoverObj.MovingDirection dir = SceneMoverObj.MovingDirection.Left)
    {
        __goingToScene = true;
        currentScaneName = sceneName;
        EngineObjects.ButtonsGroup.LockAllGroups();
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel"))
            Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        float timeBounce = 0.4f;
        if (sceneName == EngineConfig.mainScene)
        {
            yield return new WaitForSeconds(timeBounce);
        }
        else if(gObj != null)
        {
            EngineObjects.ServiceFunctions.BounceButtonUI(gObj);
            yield return new WaitForSeconds(timeBounce);
        }

        GameObject screenShot = SceneMoverObj.CreateSceneMoverObj(dir);


        SceneMoverObj SMO = screenShot.GetComponent<SceneMoverObj>();
        // Yields two frames between creating the scene mover and activating it.
        int i = 0;
        while (i < 2)
        {
            yield return null;
            ++i;
        }
        SMO.Activate();
        // Only true after InterfaceReactions, so these buttons change only when going back.
        if (activatebuttons)
        {
            EngineObjects.ButtonObj.ActivateButton(ButtonGroupType.Interface, "info", true);
            EngineObjects.ButtonObj.ActivateButton(ButtonGroupType.Interface, "settings", true);
            EngineObjects.ButtonObj.ActivateButton(ButtonGroupType.Interface, "home", false);
        }

        if (sceneName == EngineConfig.mainScene)
        {
            ButtonReactions_Menu_Start.ResetMusicButton(EngineConfig.mainScene);
        }
        else
        {
            ButtonReactions_Menu_Start.ResetMusicButton(string.Empty);
        }

        bool bHideObjects = false;
        // Objects are hidden only when entering content of a game whose script name contains
        // "questions", ignoring case.
        if (sceneName != EngineConfig.mainScene && EngineScript.SceneDescriptor.GameScriptName.ToLower().Contains("questions"))
        {
            bHideObjects = true;
        }
        Messenger.Broadcast("SetNewScene", sceneName, bHideObjects);
        EngineScript.SceneDescriptor.fullGameName = "Menu_Start";
        // For content scenes, the name becomes "<GameScriptName>_<sceneName>"; for example, script
        // "Quiz" and scene "SEA" give "Quiz_SEA".
        if (EngineConfig.mainScene != sceneName)
        {
            EngineScript.SceneDescriptor.fullGameName = EngineScript.SceneDescriptor.GameScriptName + "_" + sceneName;
        }
        EngineScript.SceneDescriptor.timeSinceStartGame = Time.realtimeSinceStartup;

        //*-----------------Analytics------------------*//
        string eventName = "Select_Content";
        var eventDictionary = new Dictionary<string, object>
        {
            { "game", EngineScript.SceneDescriptor.GameScriptName },
            { "content", sceneName},
            { "timeSinceStartup", EngineScript.SceneDescriptor.timeSinceStartGame}
        };

        Analytics.CustomEvent(eventName, eventDictionary);
        //*-----------------------------------------------*//
    }

    /// <summary>
    /// On first run, Home and Fruits default to 1 (unlocked) and the other packs to 0. Existing
    /// PlayerPrefs values are kept, and any nonzero value counts as true.
    /// </summary>
    void Awake()
    {
        _lockPackBools = new Dictionary<string, bool>();
        if (!PlayerPrefs.HasKey("Home"))
        {
            PlayerPrefs.SetInt("Home", 1);
        }
        _lockPackBools.Add("Home", PlayerPrefs.GetInt("Home") != 0);

        if (!PlayerPrefs.HasKey("Sea"))
        {
            PlayerPrefs.SetInt("Sea", 0);
        }
        _lockPackBools.Add("Sea", PlayerPrefs.GetInt("Sea") != 0);

        if (!PlayerPrefs.HasKey("Meadow"))
        {
            PlayerPrefs.SetInt("Meadow", 0);
        }
        _lockPackBools.Add("Meadow", PlayerPrefs.GetInt("Meadow") != 0);

        if (!PlayerPrefs.HasKey("Figures"))
        {
            PlayerPrefs.SetInt("Figures", 0);
        }
        _lockPackBools.Add("Figures", PlayerPrefs.GetInt("Figures") != 0);

        if (!PlayerPrefs.HasKey("Fruits"))
        {
            PlayerPrefs.SetInt("Fruits", 1);
        }
        _lockPackBools.Add("Fruits", PlayerPrefs.GetInt("Fruits") != 0);

        if (!PlayerPrefs.HasKey("Colors"))
        {
            PlayerPrefs.SetInt("Colors", 0);
        }
        _lockPackBools.Add("Colors", PlayerPrefs.GetInt("Colors") != 0);

        PlayerPrefs.Save();

        Messenger.AddListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        Messenger.AddListener("GoToPreviousLevel", InterfaceReactions);

        // Cached so OnDestroy removes exactly the IAP listeners added here, even if the setting
        // changes later.
        _iapEnabled = AppSettings.instance.iap.enabled;
        if (_iapEnabled)
        {
            Messenger.AddListener<bool>("mg_iapUIViewAfterClose", OnUnlockProduct);
            Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
            Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
        }
    }
    bool activatebuttons;
    /// <summary>
    /// The first frame builds the button maps and unlocks packs; every later frame only watches for
    /// Escape.
    /// </summary>
    void Update()
    {

        if (!listenerAdded)
        {
            EngineObjects.ButtonsGroup.LockAllGroups();

            GameObject rootObj = GameObject.Find("MainSceneObject");

            iconButtons = new Dictionary<string, ButtonInfo>();
            productButtons = new Dictionary<string, ButtonInfo>();

            for (int i = 0; i < correspondence.Length; i++)
            {
                var splitC = correspondence[i].Split(" ".ToCharArray());

                // Each named child must exist and be registered in GeneralObjectsList, or the
                // lookup throws.
                GameObject gO = EngineObjects.EngineUtils.GetChild(rootObj.transform, splitC[1]);

                var genObj = EngineObjects.GeneralGameObject.GeneralObjectsList[gO];

                var ir = new ButtonInfo();
                ir.btn = genObj.btnObj;
                ir.gObj = gO;
                ir.BtnName = gO.name;
                ir.ProdName = splitC[0];

                iconButtons.Add(ir.ProdName, ir);
                productButtons.Add(ir.BtnName, ir);
            }

            // Set before CheckProducts and UnlockSavePack because both return early while it is
            // false.
            listenerAdded = true;
            CheckProducts();
            UnlockSavePack();

            EngineObjects.CameraObj.camera.backgroundColor = Color.white;
            StartCoroutine(PlayNameSound());
        }
        // CHECK ESCAPE AND IF PRESSED THEN CALL METHOD "InterfaceReactions"
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while all groups are locked (during the opening sound delay or a
            // transition) or while a UI view is shown.
            if (EngineObjects.ButtonsGroup.bAllLocked || AppState.instance.isShowUIView)
                return;
            if (Event.current != null)
            {
                // The key event is consumed and input axes are reset so that no other handler acts
                // on the same press.
                Event.current.Use();
            }
            Input.ResetInputAxes();

            ButtonReactions_Menu_Start.isEscPressed = true;
            InterfaceReactions();
        }
    }

    /// <summary>
    /// Each listener is removed only if its event is still registered; the IAP listeners are
    /// removed only when Awake added them.
    /// </summary>
    void OnDestroy()
    {
        if (Messenger.eventTable.ContainsKey("ButtonClicked"))
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked", ReactionsProcessor);
        if (Messenger.eventTable.ContainsKey("GoToPreviousLevel"))
            Messenger.RemoveListener("GoToPreviousLevel", InterfaceReactions);

        if (_iapEnabled)
        {
            if (Messenger.eventTable.ContainsKey("mg_iapUIViewAfterClose"))
            {
                Messenger.RemoveListener<bool>("mg_iapUIViewAfterClose", OnUnlockProduct);
            }
            if (Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
            {
                Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", OnActionComplete);
            }
            if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
            {
                Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", OnIdleRestored);
            }
        }
    }
}
