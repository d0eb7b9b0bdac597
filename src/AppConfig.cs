/*
 * Constants shared across the app: name prefixes and suffixes for auto-created objects and asset
 * variants, default company, store and service identifiers, and wait intervals. It holds no
 * behavior; other code reads these values, for example MgAudioHelper pads a one-shot clip's
 * lifetime with timeWaitFinishing before destroying its object.
 */
using UnityEngine;
using UnityEngine.Events;

public static class AppConfig
{
    public const string prefixZalteRex = "mtk_";
    public const string defaultProductName = "dummy";
    public const string dlcPrefixServiceUri = "http://u.appstudio.example/services";

    public const string defaultCompanyName = "IXLEVAN LIMITED";
    public const string defaultPrefixBundleId = "biz.ixlevan";
    public const string defaultUrlHome = "http://appstudio.example";
    public const string defaultSuffixContentUri = "http://u.appstudio.example";
    public const string emailFeedback = "support@appstudio.example";
    public const string prefixAppsDevUri = "https://play.google.com/store/apps/dev?id=";
    public const string idAppsDevUri = "YOUR_DEVELOPER_ID";

    public const string nameUIContainer = "UIContainer";
    /// <summary>
    /// The default click object name in MgAudioHelper starts with this same "_auto_" prefix.
    /// </summary>
    public const string prefixAutoObject = "_auto_";
    public const string prefixAutoGlobalSingleton = "_autoGlobal_";
    public const string prefixFVTAutoObject = "_fvtAuto_";

    public const string langToUniAssets= "uni";
    public const string sufixToUniAssets = "_uni";
    public const string sufixToAlphaTexture = "_Alpha";
    public const string sufixToMesh = "_mesh";
    public const string sufixToPortrait = "_P";
    /// <summary>
    /// Readonly fixes only the array reference; any caller can still reassign its elements.
    /// </summary>
    public static readonly string[] propAlphaTextureInShader = { "_MainTex_Alpha", "_AlphaMap" };

    /// <summary>
    /// Seconds; timeWaitFinishing is added to a clip's playing time before MgAudioHelper.Play
    /// destroys the temporary audio object.
    /// </summary>
    public const float timeWaitQuantium = 0.05f;
    public const float timeWaitFinishing = 0.2f;
    public const float timeWaitUnload = 0.25f;
    public const float timeWaitFrame = 0.12f;
    public const float timeWaitRunServices = 1.0f;

    public const int frameWaitAsync = 3;
    public const int frameWaitAsyncShort = 1;
    public const int fvtFrameWaitAsync = 5;

    public const string imageFileExt = ".png";
}
