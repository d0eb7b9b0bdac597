/*
 * Project-wide settings asset holding the owning brand and the per-platform option sets, loaded
 * once from Resources. The option set for the running platform is picked from a dictionary, with a
 * default set as the fallback. That set's store value, together with the platform, forms the
 * suffix used to load other settings assets such as InAppProducts. If loading throws, a fresh
 * in-memory instance takes its place.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class PrjSettings : BaseScriptableObject<FullSerializerSerializer>
{
    const string assetName = "PrjSettings";
    const string subPath = "Settings/";

    private static PrjSettings _instance;

    /// <summary>
    /// Keyed by platform; in this class it is read and written only through activePlatformSettings,
    /// for the running platform.
    /// </summary>
    [InspectorOrder(2), SerializeField, InspectorHidePrimary]
    Dictionary<CyreDorPlatform, PrjPlatformSettings> _platformSettings;

    [InspectorOrder(1), SerializeField, InspectorHidePrimary]
    // CyreDorBrand или бренд - owner этого приложения
    CyreDorBrand _brand = CyreDorBrand.TOK;

    public static PrjSettings instance
    {
        get
        {
            try
            {
                if (_instance == null)
                {
                    // After the first load the cached instance is reused. A failed load caches the
                    // fallback instance below, so loading isn't retried.
                    _instance = MgUnityHelper.CreateFromResources<PrjSettings>(subPath, assetName);
                }
            }
            catch
            {
                _instance = ScriptableObject.CreateInstance<PrjSettings>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Builds the per-platform asset name. Calling it loads PrjSettings through instance if it
    /// isn't loaded yet.
    /// </summary>
    public static string GetAssetNameToActivePlatform(string assetName)
    {
        var activeStore = instance.activePlatformSettings.appStore;
        // Example: with assetName InAppProducts the result is InAppProducts_<platform>_<store>,
        // where each part comes from ConvertToString.
        return assetName + "_" + MgUnityHelper.platform.ConvertToString() + "_" + activeStore.ConvertToString();
    }

    [InspectorOrder(1.1), ShowInInspector]
    public CyreDorBrand brand
    {
        get { return _brand; }
         // The private setter means the brand changes only inside this class or through
         // serialization.
         private set { _brand = value; }
    }

    [NotSerialized, ShowInInspector, InspectorOrder(1.2)]
    public CyreDorPlatform activeRuntimePlatform
    {
        // Not stored: it is read from MgUnityHelper.platform on each access and shown in the
        // inspector for reference.
        get { return MgUnityHelper.platform; }
    }

    [ShowInInspector, InspectorOrder(2.1), InspectorDivider]
    [InspectorHeader("Platform dependency settings"), InspectorMargin(16)]
    public PrjPlatformSettings activePlatformSettings
    {
        get
        {
            var activePlatform = MgUnityHelper.platform;
            // Returns the entry for the running platform, passing _defaultSettings as the value to
            // use when no entry is stored.
            return _platformSettings.SafeGet(activePlatform, _defaultSettings);
        }
        private set
        {
            var activePlatform = MgUnityHelper.platform;
            // Writes only the running platform's entry.
            _platformSettings.SafeSet(activePlatform, value);
        }
    }

    [SerializeField]
    [InspectorOrder(0.05)]
    [InspectorMargin(16), InspectorHidePrimary]
    PrjPlatformSettings _defaultSettings = new PrjPlatformSettings();

    [System.Serializable]
    public class PrjPlatformSettings
    {
        [InspectorOrder(1), SerializeField, InspectorHidePrimary]
        CyreDorStore _appStore = CyreDorStore.GOOGLE_PLAY;

        [InspectorOrder(2.1), SerializeField, InspectorHidePrimary]
        bool _usingUnityAnalytics;

        [InspectorOrder(2.3), SerializeField, InspectorHidePrimary]
        bool _usingUnityIap;

        [InspectorOrder(3), SerializeField, InspectorHidePrimary]
        bool _usingInputMT = true;

        [InspectorOrder(3.1), SerializeField, InspectorHidePrimary]
        bool _usingPush;

        [InspectorOrder(3.2), SerializeField, InspectorHidePrimary]
        bool _usingAds;

        [InspectorOrder(6.1), SerializeField, InspectorHidePrimary]
        bool _usingIAP;

        [InspectorOrder(6.2), SerializeField, InspectorHidePrimary]
        bool _usingPlayMaker = true;

        [InspectorOrder(6.3), SerializeField, InspectorHidePrimary]
        bool _usingUni2d = true;

        [InspectorOrder(6.5), SerializeField, InspectorHidePrimary]
        bool _usingGalleryScreenshot;

        [InspectorOrder(6.6), SerializeField, InspectorHidePrimary]
        bool _usingOBB;

        [InspectorOrder(20), SerializeField, InspectorHidePrimary]
        bool _fileLog;

        [InspectorOrder(20.1), SerializeField, InspectorHidePrimary]
        bool _mageDebug;

        [InspectorOrder(20.2), SerializeField, InspectorHidePrimary]
        bool _iapDebug;

        [InspectorOrder(20.3), SerializeField, InspectorHidePrimary]
        bool _dlcDebug;

        [InspectorOrder(20.4), SerializeField, InspectorHidePrimary]
        bool _pushDebug;

        [InspectorOrder(20.5), SerializeField, InspectorHidePrimary]
        bool _tvDebug;

        public PrjPlatformSettings ShallowCopy()
        {
            // Every field is an enum or a bool, so MemberwiseClone gives a fully independent copy.
            return (PrjPlatformSettings)MemberwiseClone();
        }

        [InspectorOrder(1.1), ShowInInspector]
        public CyreDorStore appStore
        {
            get { return _appStore; }
            // Public setter, so code outside this class can switch the store; of the options, only
            // this and usingOBB can be set from outside.
            set { _appStore = value; }
        }

        /// <summary>
        /// Each option below is a plain getter over its serialized backing field. Private setters
        /// leave changes to this class and to serialization.
        /// </summary>
        [ShowInInspector, InspectorOrder(2.11), InspectorMargin(4)]
        [InspectorHeader("Unity packages")]
        [InspectorTooltip("MAGE_ANALYTICS - On/off Unity Analytics")]
        public bool usingUnityAnalytics
        {
            get { return _usingUnityAnalytics; }
            private set { _usingUnityAnalytics = value; }
        }

        [ShowInInspector, InspectorOrder(2.31)]
        [InspectorTooltip("MAGE_UIAP - On/off Unity IAP")]
        public bool usingUnityIap
        {
            get { return _usingUnityIap; }
            private set { _usingUnityIap = value; }
        }

        [ShowInInspector, InspectorOrder(3.01), InspectorMargin(8)]
        [InspectorHeader("Mage packages")]
        [InspectorTooltip("MAGE_MT - InputMT для поддержки мультитач в проектах без мультитач")]
        public bool usingInputMT
        {
            get { return _usingInputMT; }
            private set { _usingInputMT = value; }
        }

        [ShowInInspector, InspectorOrder(3.11)]
        public bool usingPush
        {
            get { return _usingPush; }
            private set { _usingPush = value; }
        }

        [ShowInInspector, InspectorOrder(3.21)]
        [InspectorTooltip("MAGE_ADS - On/off Ads")]
        public bool usingAds
        {
            get { return _usingAds; }
            private set { _usingAds = value; }
        }

        [ShowInInspector, InspectorOrder(6.11), InspectorMargin(8)]
        [InspectorHeader("3rd party packages"), InspectorName("using IAP")]
        public bool usingIAP
        {
            get { return _usingIAP; }
            private set { _usingIAP = value; }
        }

        [ShowInInspector, InspectorOrder(6.21)]
        public bool usingPlayMaker
        {
            get { return _usingPlayMaker; }
            private set { _usingPlayMaker = value; }
        }

        [ShowInInspector, InspectorOrder(6.31)]
        public bool usingUni2d
        {
            get { return _usingUni2d; }
            private set { _usingUni2d = value; }
        }

        [ShowInInspector, InspectorOrder(6.51)]
        public bool usingGalleryScreenshot
        {
            get { return _usingGalleryScreenshot; }
            private set { _usingGalleryScreenshot = value; }
        }

        [ShowInInspector, InspectorOrder(6.61), InspectorName("using OBB")]
        public bool usingOBB
        {
            get { return _usingOBB; }
            // Writable from outside, like appStore.
            set { _usingOBB = value; }
        }

        /// <summary>
        /// Debug switches, all off by default.
        /// </summary>
        [ShowInInspector, InspectorOrder(20.01), InspectorMargin(8)]
        [InspectorHeader("Debug settings")]
        [InspectorTooltip("MAGE_FILE_LOG - запись сообщений unity console в файл Application.persistentDataPath/AppLogs.txt")]
        public bool fileLog
        {
            get { return _fileLog; }
            private set { _fileLog = value; }
        }

        [ShowInInspector, InspectorOrder(20.11)]
        [InspectorTooltip("MAGE_DEBUG - расширенный вывод сообщений в консоль")]
        public bool mageDebug
        {
            get { return _mageDebug; }
            private set { _mageDebug = value; }
        }

        [ShowInInspector, InspectorOrder(20.21), InspectorName("IAP Debug")]
        [InspectorTooltip("MAGE_IAP_DEBUG - тестовый режим для проверки IAP")]
        public bool iapDebug
        {
            get { return _iapDebug; }
            private set { _iapDebug = value; }
        }

        [ShowInInspector, InspectorOrder(20.31), InspectorName("DLC Debug")]
        [InspectorTooltip("MAGE_DLC_DEBUG - тестовый режим для проверки DLC")]
        public bool dlcDebug
        {
            get { return _dlcDebug; }
            private set { _dlcDebug = value; }
        }

        [ShowInInspector, InspectorOrder(20.41)]
        [InspectorTooltip("MAGE_PUSH_DEBUG - тестовый режим для проверки push notification")]
        public bool pushDebug
        {
            get { return _pushDebug; }
            private set { _pushDebug = value; }
        }

        [ShowInInspector, InspectorOrder(20.51), InspectorName("TV Debug")]
        [InspectorTooltip("MAGE_TV_DEBUG - test mode for TV")]
        public bool tvDebug
        {
            get { return _tvDebug; }
            private set { _tvDebug = value; }
        }
    }
}
