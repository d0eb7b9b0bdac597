/*
 * Sets up interface buttons for the active scene when it starts. Start initializes the device
 * data, corrects object settings and records the scene name. It then attaches a per-scene reaction
 * component looked up by type name, subscribes ReactionProcessor to "ButtonClicked_Interface" and
 * builds the static buttons listed in a text resource. ReactionProcessor plays the click sound
 * when single clicks are off. Interface buttons whose name contains "home" trigger
 * "GoToPreviousLevel"; other interface buttons are rebroadcast as "InterfaceButtonClicked".
 * OnDestroy removes the subscription.
 */
using UnityEngine;
using System;
using System.IO;
using EngineObjects;
using UnityEngine.SceneManagement;

public class ButtonReactionsSetter : MonoBehaviour
{
    public bool bUseStandardSettings = false;

    void Start()
    {
        string sSceneName = SceneManager.GetActiveScene().name;

        // Runs before CreateStaticButtons, which reads DeviceObj.WorldScreenRect for all its
        // placement.
        DeviceObj.Initialize();

        ButtonsImportExport.CorrectObjectsSettings(string.Empty);

        EngineScript.CurrentSceneName = sSceneName;

        // Example: scene "Level1" gives "ButtonReactions_Level1"; GetFileNameWithoutExtension
        // drops any folder or extension part of the name.
        string sButtonReactionScript = "ButtonReactions_" + Path.GetFileNameWithoutExtension(sSceneName);
        if (sSceneName == EngineConfig.mainScene)
        { sButtonReactionScript = EngineConfig.mainSceneScript; }

        // Without an assembly-qualified name, Type.GetType searches only the calling assembly and
        // mscorlib and returns null when nothing matches, so then no component is added.
        Type oType = Type.GetType(sButtonReactionScript);

        if (oType != null)
        {
            gameObject.AddComponent(oType);
        }

        // Paired with the RemoveListener in OnDestroy so a destroyed setter is not left
        // subscribed.
        Messenger.AddListener<ButtonObjParams>("ButtonClicked_Interface", ReactionProcessor);

        CreateStaticButtons();
    }

    void OnDestroy()
    {
        // Removal is attempted only while the event still has an entry in the table.
        if (Messenger.eventTable.ContainsKey("ButtonClicked_Interface"))
        {
            Messenger.RemoveListener<ButtonObjParams>("ButtonClicked_Interface", ReactionProcessor);
        }
    }

    private void ReactionProcessor_old(ButtonObjParams btn)
    {
        if (btn.ButtonGroupType == ButtonGroupType.Interface)
        {
            if (btn.gObj.name.ToLower().Trim().Contains("info"))
            {
                InfoObj.CreateInfoObject("Prefabs/InfoScenes/SceneInfo", 1f,new Color(0,0,0, 0.45f));
            }

            if (bUseStandardSettings)
            {
                if (btn.gObj.name.ToLower().Trim().Contains("settings"))
                {
                    InfoObj.CreateInfoObject("Prefabs/InfoScenes/SettingsMenu", 1f, new Color(0, 0, 0, 0.45f));
                }
            }
            else
            {
                Messenger.Broadcast<ButtonObjParams>("InterfaceButtonClicked", ButtonObj.ClickedButton);
            }

            if (btn.gObj.name.ToLower().Trim().Contains("home"))
            {
                Messenger.Broadcast("GoToPreviousLevel");
            }
        }
    }

    private void ReactionProcessor(ButtonObjParams btn)
    {
        if (btn == null) { return; }

        // The click sound plays only when bAllowSingleClick is false.
        if (!ButtonObj.bAllowSingleClick)
        {
            SoundObject.PlaySound("Service/AudioSingleClick", 1f, 1f, false, false);
        }

        if (btn.ButtonGroupType == ButtonGroupType.Interface)
        {
            // Returns before the name is read, since the lookup below dereferences gObj.
            if (btn.gObj == null) { return; }
            // Case-insensitive substring match, so "HomeBtn" becomes "homebtn" and matches.
            if (btn.gObj.name.ToLower().Trim().Contains("home"))
            {
                ServiceFunctions.BounceButtonUIScreen2(btn.gObj);
                Messenger.Broadcast("GoToPreviousLevel");
            }
            else
            {
                // Rebroadcasts ButtonObj.ClickedButton, not the btn argument.
                Messenger.Broadcast<ButtonObjParams>("InterfaceButtonClicked", ButtonObj.ClickedButton);
            }
        }
    }

    private void CreateStaticButtons()
    {

        float fBtnH = 0.15f; // относительная высота кнопок
        float fBtnW = 0.15f; // относительная ширина кнопок

        float fMaxHomeW = 1f - fBtnW * 0.7f; //доля Home в общих размерах
        float fBtnScale = 1f;

        float ww = DeviceObj.WorldScreenRect.width;
        float wh = DeviceObj.WorldScreenRect.height;

        // Margin is 1% of world width; a width of 10 gives 0.1.
        float fBtnMargin = ww * 0.01f;
        float fHomeBtnMargin = fBtnMargin;

        float fSceneRatio = (float)Screen.height / (float)Screen.width;

        float fBtnScreenH = fBtnH * wh * fBtnScale;

        // Загружаем и создаем кнопки фиксированные
        string sBtns = EngineUtils.LoadText("ButtonsSettings/StaticButtons/StaticButtons", EngineUtils.LoadingMethod.FromResources, ".txt").Trim(" \r".ToCharArray());
        // Each non-empty line describes one button.
        string[] aHdrBtnsArr = sBtns.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < aHdrBtnsArr.Length; i++)
        {
            string sHeadBtn = aHdrBtnsArr[i].Trim(" \r".ToCharArray());

            if (sHeadBtn == string.Empty)
            { continue; }

            // Fields are separated by ';' with empty ones dropped; the first two go to
            // CreateButtonObj, so each line needs at least two.
            string[] aHeadBtnVals = sHeadBtn.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            ButtonObjParams btn = ButtonObj.CreateButtonObj(aHeadBtnVals[0].Trim("\r".ToCharArray()).Trim(), aHeadBtnVals[1].Trim("\r".ToCharArray()).Trim(), true, false, 0.15f,
                                                ButtonAreaType.RectBtn, ButtonGroupType.Interface, ButtonType.TactButton);

            Vector3 vObjectPos = btn.gObj.transform.position;

            // положение кнопки
            Vector3 btn_pos = vObjectPos;

            if (btn.gObj.name.ToLower().Contains("home"))
            {
                // Home goes top-left: adding half the renderer width puts its left edge at xMin
                // plus the margin.
                btn_pos = new Vector3(DeviceObj.WorldScreenRect.xMin + fHomeBtnMargin, DeviceObj.WorldScreenRect.yMax - fBtnMargin, 0f);
                btn_pos.x += btn.gObj.GetComponent<Renderer>().bounds.extents.x;
            }
            else
            {
                // Other buttons are right-aligned at 97% of xMax; with xMax 5 and half-width 0.4,
                // the centre lands at 4.45.
                btn_pos = new Vector3(DeviceObj.WorldScreenRect.xMax * 0.97f, DeviceObj.WorldScreenRect.yMax - fBtnMargin, 0f);
                btn_pos.x -= btn.gObj.GetComponent<Renderer>().bounds.extents.x;
            }

            // Lowering by half the height puts the top edge at yMax minus the margin, on the
            // interface z layer.
            vObjectPos = new Vector3(btn_pos.x, btn_pos.y - btn.gObj.GetComponent<Renderer>().bounds.extents.y, zStackManager.Interface_z);
            btn.gObj.transform.position = vObjectPos;
            // fBtnScale is 1, so the scale stays as it is.
            btn.gObj.transform.localScale *= fBtnScale;


            if (btn.gObj.name.ToLower().Contains("home"))
            {
                // The home button is positioned like the others but its renderer is hidden.
                btn.gObj.GetComponent<Renderer>().enabled = false;
            }
        }
    }

}
