/*
 * Shows the one child matching the interface language and hides the other two. Awake applies the
 * current language and subscribes to the language-change message, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class Select_Lang_GObj : MonoBehaviour
{
    #region Public Fields

    public GameObject ruGO;
    public GameObject enGO;
    public GameObject chGO;

    #endregion Public Fields

    #region LifeCicle

    void Awake()
    {
        OnChangeLangUI(AppState.instance.currentLang);
        Messenger.AddListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
    }

    void OnChangeLangUI(CyreDorUILang lang)
    {
        // All three are hidden first, so any language other than these three leaves none visible.
        bool ru = lang == CyreDorUILang.LANG_UI_RU;
        bool en = lang == CyreDorUILang.LANG_UI_EN;
        bool ch = lang == CyreDorUILang.LANG_UI_CH;

        ruGO.SetActive(false);
        enGO.SetActive(false);
        chGO.SetActive(false);

        if(ru)
        {
            ruGO.SetActive(true);
        }

        if(en)
        {
            enGO.SetActive(true);
        }

        if(ch)
        {
            chGO.SetActive(true);
        }
    }

    void OnDestroy()
    {
        if(Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI")) Messenger.RemoveListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);   
    }

    #endregion LifeCicle
}
