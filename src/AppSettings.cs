/*
 * Holds the project's application settings as one serializable asset edited through FullInspector
 * attributes, grouped into nested classes for app identity, scenes, push notifications, app links,
 * DLC, cross-promotion, dynamic links, purchases, UI and effects. The static instance property
 * loads the asset once from Resources under the Settings/ subfolder, using a name that PrjSettings
 * derives for the active platform, and creates an empty instance if loading throws. Many
 * per-product values sit in dictionaries keyed by CyreDorType and are read through properties that
 * index them with AppInformation's active app type, so changing that type changes all of those
 * values together.
 */
using System;
using System.Text.RegularExpressions;

using System.Collections.Generic;

using FullInspector;
using UnityEngine;



using ZalteRex.Services.DynamicLinks;

using Mage.Effects;

/// <summary>
/// Класс для настроек проекта на основе FullInspector
/// </summary>
public class AppSettings : BaseScriptableObject<FullSerializerSerializer>
{
	//INFO Хранимое имя ассета
	private const string appConfigFolderPath = "Assets/AppConfig/";
	/// <summary>
	/// Base name handed to PrjSettings.GetAssetNameToActivePlatform to build assetFullName, which
	/// the instance property then loads from Resources.
	/// </summary>
	private const string assetName = "AppSettings";
	private const string subPath = "Settings/";

	/// <summary>
	/// The whole input must consist only of digits and dots. GetVersion uses this as a gate before
	/// handing the string to System.Version, so letters or suffixes never reach the parser.
	/// </summary>
	private const string bundleVersionPattern = "^([\\d\\.]+)$";

	#region Settings AppInformation

	/// <summary>
	/// Holds the active app type that the pns property and many AppInformation properties use as
	/// their dictionary key, so it must be populated before those are read.
	/// </summary>
	[InspectorHeader("Параметры Application")]
	[InspectorMargin(16)]
	[InspectorCategory("App Info")]
	[InspectorOrder(1)]
	[ShowInInspector]
	public AppInformation appInfo;

	#endregion

	#region Settings Scene
	/// <summary>
	/// Kept as a hidden alias that returns the same object as the scene field; it adds no logic of
	/// its own.
	/// </summary>
	[InspectorHidePrimary, Obsolete("use field: scene")]
	public SceneSettings Scene
	{
		get
		{
			return scene;
		}
	}

	[InspectorOrder(50)]
	[InspectorCategory("Scene")]
	[InspectorHeader("Конфигурация сцен")]
	[ShowInInspector]
	[InspectorMargin(20)]
	[InspectorDivider]
	[InspectorTooltip("Параметры конфигурации сцен")]
	public SceneSettings scene;
	#endregion

	#region Settings PNS: PushNSocial

	/// <summary>
	/// Indexes _pnsList with appInfo.activeAppType on every read. A null dictionary or a missing
	/// entry for the active type makes the Dictionary indexer throw, so every CyreDorType in use
	/// needs an entry.
	/// </summary>
	public PNSSettings pns
	{
		get
		{
			return this._pnsList[this.appInfo.activeAppType];
		}
	}

	/// <summary>
	/// Serialized backing store for pnsList. It is hidden from the inspector so the dictionary is
	/// shown once, through the property with its header and ordering.
	/// </summary>
	[SerializeField]
	[InspectorHidePrimary]
	private Dictionary<CyreDorType, PNSSettings> _pnsList;

	[InspectorOrder(10.3d)]
	[InspectorCategory("Services")]
	[InspectorName("PNSList")]
	[InspectorMargin(20)]
	[InspectorHeader("Push Notification Service")]
	[ShowInInspector]
	public Dictionary<CyreDorType, PNSSettings> pnsList
	{
		get { return this._pnsList; }
		private set { this._pnsList = value; }
	}
	#endregion

	#region AppLinks Settings
	/// <summary>
	/// Serialized backing store for appDomain, keyed by an arbitrary string. The property exposes
	/// it so the inspector shows a single entry.
	/// </summary>
	[SerializeField]
	[InspectorHidePrimary]
	private Dictionary<string, AppDomainSettings> _appDomains;

	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorHeader("AppLinks - ссылки для перекрестного продвижения")]
	[InspectorOrder(10.1)]
	[InspectorCategory("Services")]
	public Dictionary<string, AppDomainSettings> appDomain
	{
		get
		{
			return this._appDomains;
		}
		private set
		{
			this._appDomains = value;
		}
	}

	/// <summary>
	/// Read by the app-links code elsewhere. It defaults to true, so an asset saved before this
	/// field existed still refreshes after resuming.
	/// </summary>
	[InspectorTooltip("При выходе из фона обновлять статус AppLinks")]
	[ShowInInspector]
	[InspectorCategory("Services")]
	[InspectorOrder(10.11)]
	public bool refreshAppLinksWhenOnPause = true;

	[InspectorCategory("Services")]
	[InspectorTooltip("Если включено генерить только один универсальный event для UnityAnalytics")]
	[InspectorOrder(10.12)]
	[ShowInInspector]
	public bool oneAnalyticEventForAppLink = true;

	#endregion

	#region Settings DLC
	[InspectorHidePrimary, Obsolete("use field: dlc")]
	public DLCSettings DLC
	{
		get
		{
			return dlc;
		}
	}

	[InspectorOrder(10)]
	[InspectorCategory("Services")]
	[InspectorName("DLC")]
	[ShowInInspector]
	[InspectorHeader("Downloadable content(DLC)")]
	[InspectorMargin(20)]
	public DLCSettings dlc;
	#endregion

	#region Settings CP

	[InspectorHidePrimary, Obsolete("use field: cp")]
	public CPSettings CP
	{
		get
		{
			return cp;
		}
	}

	[InspectorOrder(20.1d)]
	[InspectorCategory("Services")]
	[InspectorName("CP")]
	[InspectorHeader("Cross-promotion service (CP)")]
	[InspectorMargin(20)]
	[ShowInInspector]
	public CPSettings cp;
	#endregion

	#region Settings DynamicLinks
	[InspectorHeader("DynamicLinks Settings ")]
	[InspectorName("Dynamic Links")]
	[InspectorOrder(21.1d)]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	public DynamicLinksSettings dynamicLinks;
	#endregion

	#region Settings IAP - In-app-purchases
	[InspectorHidePrimary, Obsolete("use field: iap")]
	public IAPSettings IAP
	{
		get
		{
			return iap;
		}
	}

	[ShowInInspector]
	[InspectorHeader("IAP: in-app purchases")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[InspectorName("IAP")]
	[InspectorOrder(10.2)]
	public IAPSettings iap;
	#endregion

	#region Settings UI
	[InspectorHidePrimary, Obsolete("use field: ui")]
	public UISettings UI
	{
		get
		{
			return ui;
		}
	}

	[InspectorOrder(30)]
	[ShowInInspector]
	[InspectorCategory("UI")]
	[InspectorMargin(20)]
	[InspectorName("UI")]
	[InspectorHeader("Параметры UI: язык, Resources, UIView")]
	public UISettings ui;
	#endregion

	#region Settings Effect

	[InspectorHidePrimary, Obsolete("use field: effect")]
	public EffectSettings Effect
	{
		get
		{
			return effect;
		}
	}

	[InspectorHeader("Параметры Effects: fading")]
	[InspectorCategory("UI")]
	[ShowInInspector]
	[InspectorMargin(20)]
	[InspectorOrder(30.1)]
	public EffectSettings effect;
	#endregion

	//INFO Активные настройки платформы из PrjSettings
	private PrjSettings.PrjPlatformSettings _prjActivePlatformSettings;

	//INFO Инстанце для доступа
	private static AppSettings _instance;

	//INFO Имя ассета для активной платфоры
	private static string assetNameSuffix
	{
		get
		{
			return PrjSettings.GetAssetNameToActivePlatform(string.Empty);
		}
	}

	//INFO Полное имя ассета для активной платфоры
	public static string assetFullName
	{
		// Recomputed on each read, so it follows whichever platform PrjSettings reports as active
		// at that moment. The instance property reads it only on its first successful load.
		get
		{
			return PrjSettings.GetAssetNameToActivePlatform(assetName);
		}
	}

	[InspectorOrder(48d)]
	[InspectorCategory("App Info")]
	[InspectorHeader("Multi Touch")]
	[InspectorTooltip("для поддержки проектов без мультитач")]
	[ShowInInspector]
	[InspectorMargin(12)]
	[InspectorDivider]
	public bool usingInputMT {
		// The PrjSettings platform block is fetched on the first read and then cached in this
		// instance. A later change of active platform is not seen until a new AppSettings object
		// is created.
		get {
			if(_prjActivePlatformSettings == null)
				_prjActivePlatformSettings = PrjSettings.instance.activePlatformSettings;
			return _prjActivePlatformSettings.usingInputMT;
		}
	}

	[InspectorOrder(49)]
	[InspectorCategory("App Info")]
	[InspectorHeader("Active Runtime Platform")]
	[ShowInInspector]
	[NotSerialized]
	[InspectorDivider]
	[InspectorMargin(12)]
	[InspectorCategory("Services")]
	public CyreDorPlatform activePlatform {
		// Not serialized and not cached; each read asks MgUnityHelper for the current platform.
		get {
			return MgUnityHelper.platform;
		}
	}

	//INFO Инстанц на глобальный объект настроек приложения
	public static AppSettings instance
	{
		get
		{
			try
			{
				// Lazy load. If CreateFromResources returns null without throwing, _instance stays
				// null, the property returns null, and the next access tries again.
				if(_instance == null)
				{
					_instance = MgUnityHelper.CreateFromResources<AppSettings>(subPath, assetFullName);
				}
			}
			catch
			{
				// Any exception from the loader is swallowed and replaced by a fresh
				// ScriptableObject with default field values. Callers then see null nested
				// settings, such as appInfo, instead of an error.
				_instance = ScriptableObject.CreateInstance<AppSettings>();
			}
			return _instance;
		}
	}

	//INFO Класс для сериализации данных о настройках приложения
	[Serializable]
	public class AppInformation
	{
        #region Company Info

        /// <summary>
        /// Product names per app type, serialized but hidden; productName reads and writes it
        /// through the active type.
        /// </summary>
        [InspectorOrder(1.1d)]
        [InspectorHidePrimary]
        [SerializeField]
        private Dictionary<CyreDorType, string> _productNames;

        [InspectorOrder(1.11d)]
        [ShowInInspector]
        public string productName
        {
            get
            {
                // The dictionary is created on demand because an asset deserialized without this
                // field leaves it null. AppConfig.defaultProductName is passed as the fallback
                // argument to SafeGet.
                if(_productNames == null)
                    _productNames = new Dictionary<CyreDorType, string>();
                return _productNames.SafeGet(_activeAppType, AppConfig.defaultProductName);
            }
            set
            {
                if(_productNames == null)
                    _productNames = new Dictionary<CyreDorType, string>();
                // Writes only the entry for the current _activeAppType; names for the other app
                // types stay unchanged.
                _productNames.SafeSet(_activeAppType, value);
            }
        }

        [InspectorOrder(1.1d)]
        [ShowInInspector]
        public string companyName
        {
            get
            {
                // Not stored per app type; it always returns the AppConfig default, so the
                // inspector shows it without allowing edits.
                return AppConfig.defaultCompanyName;
            }
        }

        [InspectorHidePrimary]
		[InspectorOrder(1.2d)]
		[SerializeField]
		private CyreDorType _activeAppType = CyreDorType.Full;
		[InspectorMargin(12)]
		[InspectorOrder(1.21)]
		[ShowInInspector]
		public CyreDorType activeAppType
		{
			get
			{
				return _activeAppType;
			}
			private set
			{
				_activeAppType = value;
			}
		}
		#endregion

		#region Application Version

		private System.Version GetVersion(string ver)
		{
			var ret = new System.Version(1,0,0,1);
			if(Regex.IsMatch(ver, bundleVersionPattern)) 
			{
				var matchVer = Regex.Match(ver, bundleVersionPattern);
				try
				{
					var version = new System.Version(matchVer.Groups[0].Value);
					// System.Version reports -1 for components that were absent. These lines clamp
					// them: "2.5" yields Build -1 and Revision -1, which become 0 and give
					// 2.5.0.0.
					var major = version.Major < 0 ? 1 : version.Major;
					var minor = version.Minor < 0 ? 0 : version.Minor;
					var build = version.Build < 0 ? 0 : version.Build;
					var revision = version.Revision < 0 ? 0 : version.Revision;
					ret = new System.Version(major, minor, build, revision);
				}
				catch{ /* ignore */ } 
			}
			return ret;
		}

		private int GetBundleCode(System.Version version)
		{
			return 1000*(1000*version.Major + 100*version.Minor + version.Build) + version.Revision;
		}

		[InspectorOrder(1.31d)]
		[ShowInInspector]
		public string bundleVersion
		{
			get
			{
				if(_bundleVersions == null)
					_bundleVersions = new Dictionary<CyreDorType, string>();

				return _bundleVersions.SafeGet(_activeAppType, "1.0.0.0");
			}
			private set
			{
				if(_bundleVersions == null)
					_bundleVersions = new Dictionary<CyreDorType, string>();
				_bundleVersions.SafeSet(_activeAppType, value);
			}
		}
		
		[InspectorOrder(1.3d)]
		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<CyreDorType, string> _bundleVersions;

		/// <summary>
		/// Writes newVersion into the active type's bundle version entry through the private
		/// setter. The second parameter does not affect the result.
		/// </summary>
		public void UpdateBuildVersion(string newVersion, bool updatePlayerSetings = true)
		{
			bundleVersion = newVersion;
		}
		#endregion

		#region Application Bundle Identifier
		[InspectorOrder(2.11)]
		[InspectorMargin(12)]
		[ShowInInspector]
		[InspectorDivider]
		public bool prerenderedIcon
		{
			get
			{
				return _prerenderedIcon;
			}
			private set
			{
				_prerenderedIcon = value;
			}
		}
		[InspectorHidePrimary]
		[InspectorOrder(2.1)]
		[SerializeField]
		private bool _prerenderedIcon = true;

		[InspectorOrder(2.21)]
		[ShowInInspector]
		public CyreDorCategory productCategory
		{
			get
			{
				return _productCategory;
			}
			private set
			{
				_productCategory = value;
			}
		}
		[InspectorHidePrimary]
		[InspectorOrder(2.2)]
		[SerializeField]
		private CyreDorCategory _productCategory;

		/// <summary>
		/// Builds the short-id table for exactly the Original, Full and Lite keys, each value being
		/// the literal prefix joined with that type's ConvertToString. Several getters call it when
		/// the serialized table is null.
		/// </summary>
		private void __InitShortBundlesId()
		{
			this._shortBundleIds = new Dictionary<CyreDorType, string>()
			{
				{ CyreDorType.Original, "dummy" + CyreDorType.Original.ConvertToString()},
				{ CyreDorType.Full, "dummy" + CyreDorType.Full.ConvertToString()},
				{ CyreDorType.Lite, "dummy" + CyreDorType.Lite.ConvertToString()},
			};
		}

		[InspectorHidePrimary]
		[InspectorOrder(2.3)]
		[SerializeField]
		private Dictionary<CyreDorType, string> _shortBundleIds;

		[InspectorOrder(2.31d)]
		[ShowInInspector]
		[InspectorMargin(8)]
		[InspectorDivider]
		public string shortBundleId
		{
			get
			{
				// Uses the dictionary indexer directly, with no null check or lazy init, unlike
				// GetShortBundleId. A null table or missing key throws here and in
				// bundleIdentifier, which calls this getter.
				return this._shortBundleIds[_activeAppType];
			}
			private set
			{
				this._shortBundleIds[_activeAppType] = value;
			}
		}

		[InspectorHidePrimary]
		[InspectorOrder(2.35)]
		[SerializeField]
		private Dictionary<CyreDorType, string> _prefixBundleId;

		[InspectorOrder(2.36d)]
		[ShowInInspector]
		public string prefixBundleId
		{
			get
			{
				// Like shortBundleId, this indexes the serialized table directly, so every app
				// type in use needs a prefix entry.
				return this._prefixBundleId[activeAppType];
			}
			private set
			{
				this._prefixBundleId[activeAppType] = value;
			}
		}

		/// <summary>
		/// Reads the prefix for an explicit type instead of the active one; GetBundleIdentifier and
		/// the full/lite app id properties build their ids through this method.
		/// </summary>
		public string GetPrefixBundleId(CyreDorType appType)
		{
			return this._prefixBundleId[appType];
		}

		public string GetLowerInvariantPrefixBundleId()
		{
			return this._prefixBundleId[activeAppType].ToLowerInvariant();
		}

		[InspectorTooltip("!C BundleIdentifier = prefixBundleId + shortBundleId")]
		[InspectorDivider]
		[InspectorMargin(12)]
		[NotSerialized]
		[InspectorIndent]
		[InspectorHeader("Application Bundle Identifier:")]
		[InspectorOrder(2.4)]
		[ShowInInspector]
		public string bundleIdentifier
		{
			get
			{
				var shortBundleId = this.shortBundleId;
				// Joins prefix and short id with a dot, for example prefix "a.b" and short "c"
				// give "a.b.c". An empty or null short id gives the wildcard form "a.b.*".
				shortBundleId = string.IsNullOrEmpty(shortBundleId) ? prefixBundleId + ".*" : prefixBundleId + "." + shortBundleId;
				return shortBundleId;
			}
		}

		/// <summary>
		/// Same joining rule as bundleIdentifier but for any app type, and tolerant of a null
		/// short-id table. In that case it returns the wildcard form instead of initialising the
		/// table.
		/// </summary>
		public string GetBundleIdentifier(CyreDorType appType)
		{
			if(this._shortBundleIds == null)
			{
				return GetPrefixBundleId(appType) + ".*";
			}

			// A missing key yields the empty fallback and therefore the ".*" form. The prefix
			// lookup still uses the plain indexer and can throw.
			var shortBundleId = this._shortBundleIds.SafeGet(appType, string.Empty);
			return string.IsNullOrEmpty(shortBundleId) ? GetPrefixBundleId(appType) + ".*" : GetPrefixBundleId(appType) + "." + shortBundleId;
		}

		#endregion

		#region Application ID

		[InspectorOrder(3.11)]
		[InspectorMargin(12)]
		[InspectorHeader("Application ID:")]
		[InspectorIndent]
		[InspectorTooltip("App ID приложения используется при поиске в AppStore, etc.")]
		[InspectorDivider]
		[ShowInInspector]
		public string appId
		{
			// The app id is the full bundle identifier of the active type; the setter discards
			// assigned values, so the inspector field cannot change it.
			get
			{
				return this.bundleIdentifier;
			}
			private set
			{

			}
		}

		public string appUrlScheme
		{
			get
			{
				return this.appId;
			}
		}

		//INFO appIds для всех приложений
		[InspectorHidePrimary]
		[InspectorOrder(3.1)]
		[SerializeField]
		private Dictionary<CyreDorType, string> _appIds;

		/// <summary>
		/// Cached string form of the active type, computed on the first read. It is not cleared
		/// when _activeAppType changes later in the same object.
		/// </summary>
		private string _activeAppTypeStr;
		public string activeAppTypeStr
		{
			get
			{
				if(this._activeAppTypeStr == null)
					this._activeAppTypeStr = this._activeAppType.ConvertToString();
				return this._activeAppTypeStr;
			}
		}
		#endregion

		#region APP version: Modded model

		[InspectorHidePrimary]
		[InspectorOrder(3.15)]
		[SerializeField]
		private bool _usingLiteFullModel = true;
		[InspectorIndent]
		[InspectorOrder(3.16)]
		[ShowInInspector]
		[InspectorDivider]
		[InspectorName("Using Lite-Full Model")]
		[InspectorMargin(12)]
		public bool usingLiteFullModel
		{
			get
			{
				return _usingLiteFullModel;
			}
			private set
			{
				_usingLiteFullModel = value;
			}
		}

		[InspectorHidePrimary]
		[InspectorOrder(3.17)]
		[SerializeField]
		private bool _trackFullVersion;

		[InspectorHeader("Отслеживать наличие полной врсии на устройстве")]
		[InspectorMargin(12)]
		[InspectorShowIf("usingLiteFullModel")]
		[ShowInInspector]
		[InspectorIndent]
		[InspectorOrder(3.18)]
		public bool trackFullVersion
		{
			get
			{
				// True only when the stored flag is set, the lite/full model is on and the active
				// type is not Full. A Full build never tracks itself.
				return this._trackFullVersion && this._usingLiteFullModel && !(_activeAppType == CyreDorType.Full);
			}
			private set {
				// The setter stores the same combined condition, so assigning true while the model
				// is off or the type is Full stores false. Re-enabling the model later does not
				// restore it.
				this._trackFullVersion = value && this._usingLiteFullModel && !(_activeAppType == CyreDorType.Full);
			}
		}

		[InspectorShowIf("usingLiteFullModel")]
		[InspectorComment(CommentType.Warning, "App ID полной версии приложения!")]
 		[ShowInInspector]
		[InspectorOrder(3.2)]
		[InspectorTooltip("Используется в Lite версии: GetFullVersion, etc.!")]
		[InspectorIndent]
		[InspectorMargin(12)]
		public string fullVersionAppId
		{
            get
            {
                // The Original type's identifier is used only when the lite/full model is off and
                // the active type is Original. In every other combination the Full type's
                // identifier is returned.
                return !this.usingLiteFullModel && this.activeAppType == CyreDorType.Original ? this.GetBundleIdentifier(CyreDorType.Original) : this.GetBundleIdentifier(CyreDorType.Full);
            }
			private set
			{

			}
		}

		[InspectorShowIf("usingLiteFullModel")]
		[InspectorComment(CommentType.Warning, "App ID лайт версии приложения!")]
		[ShowInInspector]
		[InspectorIndent]
		[InspectorOrder(3.21)]
		[InspectorMargin(12)]
		public string liteVersionAppId
		{
			get
			{
				// Depends only on the active type: Original gives the Original identifier, and any
				// other type gives the Lite identifier, whatever usingLiteFullModel says.
				return this.activeAppType == CyreDorType.Original ? this.GetBundleIdentifier(CyreDorType.Original) : this.GetBundleIdentifier(CyreDorType.Lite);
			}
			private set
			{

			}
		}

		/// <summary>
		/// Always uses the Full type's identifier, ignoring the Original special case in
		/// fullVersionAppId, and passes it to MgCommonUtils.GetAppStoreUri.
		/// </summary>
		public string GetFullVersionUri()
		{
			var fullVersionAppId = string.Empty;
			fullVersionAppId = GetBundleIdentifier(CyreDorType.Full);
			return MgCommonUtils.GetAppStoreUri(fullVersionAppId);
		}

		[NotSerialized]
		public string fullVersionAppUrlScheme
		{
			get
			{
				// Filled from fullVersionAppId on the first read while empty, then cached. Because
				// the field is NonSerialized it is not written to the asset.
				if(string.IsNullOrEmpty(this._fullVersionAppUrlScheme))
					this._fullVersionAppUrlScheme = this.fullVersionAppId;
				return this._fullVersionAppUrlScheme;
			}
		}
		[NonSerialized]
		private string _fullVersionAppUrlScheme = string.Empty;

		public string GetFullVersionAppUrl()
		{
			return fullVersionAppUrlScheme;
		}

		public string fullVersionShortBundleId
		{
			get
			{
				// Initialises the table if needed. It returns the Original entry under the same
				// condition fullVersionAppId uses (model off, active type Original), otherwise the
				// Full entry.
				if(this._shortBundleIds == null)
					this.__InitShortBundlesId();

				if(!this._usingLiteFullModel && this._activeAppType == CyreDorType.Original)
				{
					return this._shortBundleIds[CyreDorType.Original];
				}
				return this._shortBundleIds[CyreDorType.Full];
			}
		}

		public string liteVersionShortBundleId
		{
			get
			{
				if(this._shortBundleIds == null)
					this.__InitShortBundlesId();
				return this._shortBundleIds[CyreDorType.Lite];
			}
		}

		private string GetShortBundleId(CyreDorType appType)
		{
			if(this._shortBundleIds == null)
				this.__InitShortBundlesId();
			return this._shortBundleIds[appType];
		}

		/// <summary>
		/// Checks the given id against the Lite, Original and Full entries in that order. It
		/// returns false only if none match; the indexer throws if the serialized table lacks any
		/// of those three keys.
		/// </summary>
		public bool IsCurrentAppProduct(string shortBundleId)
		{
			if(this._shortBundleIds == null) this.__InitShortBundlesId();
			string sBundleId = this._shortBundleIds[CyreDorType.Lite];
			if(sBundleId == shortBundleId)
				return true;
			sBundleId = this._shortBundleIds[CyreDorType.Original];
			if(sBundleId == shortBundleId)
				return true;
			sBundleId = this._shortBundleIds[CyreDorType.Full];
			if(sBundleId == shortBundleId)
				return true;
			return false;
		}

		[NotSerialized]
		public bool isAndroid
		{
			get
			{
				// Constant true, so sections shown with InspectorShowIf("isAndroid") are always
				// visible; isAndroidOBB below is constant false.
				return true;
			}
		}

		[NotSerialized]
		public bool isAndroidOBB
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region Google Settings
		[InspectorOrder(7.1)]
		[InspectorDivider]
		[InspectorShowIf("isAndroid")]
		[InspectorTooltip("Project number from the Google cloud service")]
		[InspectorMargin(12)]
		[InspectorDisabled]
		[ShowInInspector]
		public string googleProjectNumber
		{
			get
			{
				// Direct indexer on a serialized dictionary with no null guard; the active type
				// must have an entry, and the same holds for googlePublicKey.
				return _googleProjectNumber[_activeAppType];
			}
			private set
			{
				_googleProjectNumber[_activeAppType] = value;
			}
		}

		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<CyreDorType, string> _googleProjectNumber;

		[InspectorOrder(7.2)]
		[InspectorTooltip("public key from the Android developer portal")]
		[InspectorShowIf("isAndroid")]
		[InspectorDisabled]
		[ShowInInspector]
		public string googlePublicKey
		{
			get
			{
				return _googlePublicKey[_activeAppType];
			}
			private set
			{
				_googlePublicKey[_activeAppType] = value;
			}
		}

		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<CyreDorType, string> _googlePublicKey;
		#endregion

		#region APK Expansion
		[InspectorMargin(10)]
		[InspectorOrder(7.5)]
		[InspectorShowIf("isAndroid")]
		[InspectorHeader("APK Expansion")]
		[ShowInInspector]
		public bool splitBinary
		{
			get
			{
				// When missing, the table is created via DefValueForEnumKey from an empty
				// dictionary. SafeGet is then given false as its fallback for the active type.
				if(_splitBinary == null)
					_splitBinary = MgUnityExtension.DefValueForEnumKey<CyreDorType, bool>(new Dictionary<CyreDorType, bool>(), false, false);

				return _splitBinary.SafeGet(_activeAppType, false);
			}
			private set
			{
				if(_splitBinary == null)
					_splitBinary = MgUnityExtension.DefValueForEnumKey<CyreDorType, bool>(new Dictionary<CyreDorType, bool>(), false, false);
				_splitBinary.SafeSet(_activeAppType, value);
			}
		}

		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<CyreDorType, bool> _splitBinary;
		#endregion
	}

	//INFO Класс для сериализации данных о настройках сцен в приложении
	[Serializable]
	public class SceneSettings
	{
		/// <summary>
		/// Defaults to 1. logoIndex is fixed at 0, so the main scene is expected after the logo
		/// scene in build order.
		/// </summary>
		[InspectorHidePrimary]
		[SerializeField]
		private int _mainIndex = 1;

		[ShowInInspector]
		public int logoIndex
		{
			get
			{
				// Hard-coded; there is no backing field, so the logo scene index cannot be
				// configured.
				return 0;
			}
		}

		[ShowInInspector]
		public int mainIndex
		{
			get
			{
				return this._mainIndex;
			}
			set
			{
				_mainIndex = value;
			}
		}

		[InspectorHidePrimary]
		[SerializeField]
		private int _bannerIndex = -1;

		[InspectorHeader("It is index for scene with banner to Push-Cross Service")]
		[InspectorMargin(16)]
		[ShowInInspector]
		public int bannerIndex
		{
			// Serialized with a default of -1. The private setter discards assignments, so the
			// value only comes from the saved asset.
			get
			{
				return this._bannerIndex;
			}
			private set
			{

			}
		}
	}

	//INFO Класс для сериализации данных о настройках сервиса PushNSocial
	[Serializable]
	public class PNSSettings
	{
        [InspectorHidePrimary]
        [SerializeField]
		private bool _enabled = false;

		[ShowInInspector]
		public bool enabled
		{
			get
			{
				// Reported as disabled on TV devices even when the stored flag is true, and fields
				// marked InspectorShowIf("enabled") hide accordingly.
				return _enabled && !SysUtilsProxy.isTV;
			}
			private set
			{
				this._enabled = value;
			}
		}

		[InspectorDisabled]
		[InspectorShowIf("enabled")]
		public string oneSignalAppId;

		[InspectorShowIf("enabled")]
		[InspectorHeader("Время ожидания Push инициализации (в сек.)")]
		[InspectorRange(0f, 10f)]
		public float timeWaitPushInit = 0.0f;
	}

	//INFO Класс для сериализации данных о ссылке приложения для AppLinks
	[Serializable]
	public class AppLinkSettings
	{
		public string appId;
	}

	//INFO Класс для сериализации данных о домене и внутренних ссылкок для CyreDorLinks
	[Serializable]
	public class AppDomainSettings
	{
		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<CyreDorType, AppLinkSettings> _appLinks;

		[InspectorOrder(0.3f)]
		[InspectorHeader("Из платной переходить на платную")]
		[InspectorMargin(10)]
		public bool paidToPaid = false;

		[InspectorHeader("Список AppLinks для AppDomain")]
		[ShowInInspector]
		[InspectorOrder(0.1f)]
		[InspectorMargin(20)]
		public Dictionary<CyreDorType, AppLinkSettings> appLinks
		{
			get
			{
				// Created lazily through DefValueForEnumKey from an empty dictionary with null as
				// the value argument. The getter thus never returns a null dictionary, though
				// individual entries may be null.
				if(this._appLinks == null)
					this._appLinks = MgUnityExtension.DefValueForEnumKey<CyreDorType, AppLinkSettings>(new Dictionary<CyreDorType, AppLinkSettings>(), null, true);
				
				return this._appLinks;
			}
			private set
			{
				this._appLinks = value;
			}
		}
	}

	//INFO Класс для сериализации данных о настройках сервиса DLC
	[Serializable]
	public class DLCSettings
	{
		[InspectorOrder(2)]
		[ShowInInspector]
		public string suffixContentUri
		{
			get
			{
				return "http://u.app-studio.example";
			}
		}
	}

	//INFO Класс для сериализации данных о настройках сервиса CP - Cross Promotion
	[Serializable]
	public class CPSettings
	{
		[InspectorComment(CommentType.Warning, "TestMode!")]
		[InspectorOrder(1)]
		public bool testMode;


		[InspectorOrder(2)]
		[InspectorComment(CommentType.None, "!D TestMode: Reseting setting.")]
		[InspectorTooltip("Применяется при testMode == true. Если true то сбрасывает сохраненные настройки!")]
		[InspectorShowIf("testMode")]
		public bool resetActiveUpdate = true;


		[InspectorTooltip("Индекс сцены с которой отключается фоновая загрузка контента. Если -1, то работает всегда.")]
		[InspectorOrder(4)]
		[InspectorComment(CommentType.None, "Индекс сцены с которой отключается фоновая загрузка контента.")]
		public int denyRunUpdateFromLevel = -1;

		[InspectorOrder(5)]
		[InspectorName("uiViewMode")]
		public CyreDorUIViewMode uiViewMode = CyreDorUIViewMode.CrossPromotionView;

		[InspectorHidePrimary]
		[InspectorOrder(5.5)]
		[SerializeField]
		private Dictionary<CyreDorUILang, string> _uriPrefabs;

		[ShowInInspector]
		[InspectorOrder(5.51)]
		public Dictionary<CyreDorUILang, string> uriPrefabs
		{
			get
			{
				return this._uriPrefabs;
			}
			private set
			{
				this._uriPrefabs = value;
			}
		}

		[InspectorOrder(6)]
		[InspectorComment(CommentType.None, "Пауза перед завершением задачи загрузки изображений. (>=0.25 sec)")]
		public float waitBeforeCompleteImagesLoading = 0.25f;

		[InspectorComment(CommentType.Warning, "Отключить кросс промоушен")]
		[InspectorOrder(0.1d)]
		public bool disable = false;
	}

	//INFO Класс для сериализации данных о настройках сервиса DynamicLinks
	[Serializable]
	public class DynamicLinksSettings
	{		
		/// <summary>
		/// NonSerialized, so the value is never saved with the asset and starts unset on each load.
		/// </summary>
		[NonSerialized]
		[ShowInInspector]
		public AppsIdState appsId;
	}

	//INFO Класс для сериализации данных о настройках сервиса InAppPurchase
	[Serializable]
	public class IAPSettings
	{
		[InspectorOrder(1)]
        public bool enabled;

        [InspectorShowIf("enabled")]
        [InspectorOrder(2)]
		[InspectorName("UIView Mode")]
		public CyreDorUIViewMode uiViewMode = CyreDorUIViewMode.InAppView;

		[InspectorOrder(2.1)]
		[InspectorName("Broadcast PlayMaker Events")]
		public bool broadcastPMEvents = true;

		/// <summary>
		/// Shown only when purchases are disabled, while uiViewMode and uriPrefabs show only when
		/// enabled. The inspector therefore presents one of the two view setups at a time.
		/// </summary>
		[InspectorHideIf("enabled")]
		[InspectorOrder(2.05)]
		public CyreDorUIViewMode getFullVersionViewMode = CyreDorUIViewMode.BuyFullVersionView;

		[InspectorHidePrimary]
		[InspectorOrder(3)]
		[SerializeField]
		private Dictionary<CyreDorUILang, string> _uriPrefabs;

		[InspectorShowIf("enabled")]
		[ShowInInspector]
		[InspectorOrder(3.1)]
		public Dictionary<CyreDorUILang, string> uriPrefabs
		{
			get
			{
				return this._uriPrefabs;
			}
			private set
			{
				this._uriPrefabs = value;
			}
		}

		[InspectorHidePrimary]
		[InspectorOrder(3.05)]
		[SerializeField]
		private Dictionary<CyreDorUILang, string> _uriGfVPrefabs;

		[InspectorHideIf("enabled")]
		[InspectorOrder(3.15)]
		[ShowInInspector]
		public Dictionary<CyreDorUILang, string> getFullVersionUriPrefabs
		{
			get
			{
				return this._uriGfVPrefabs;
			}
			private set
			{
				this._uriGfVPrefabs = value;
			}
		}

		[InspectorOrder(4.1)]
		[InspectorRange(0.2f, 2.5f)]
		[InspectorTooltip("Задержка перед закрытием UIView InApp/GetFullVersion для создания эффектов")]
		public float timeWaitBeforeClose = 0.2f;
	}

	[Serializable]
	public class UISettings
	{
		//INFO Поддерживает ли мультиязычность
		[InspectorHidePrimary, SerializeField]
		bool _isMultiLang = true;

		[InspectorComment(CommentType.None, "!R")]
		[ShowInInspector]
		public bool isMultiLang
		{
			get
			{
				return _isMultiLang;
			}
			private set
			{
				// Turning multi-language on forces the default language back to RU and clears the
				// cached string, so defaultLangStr is rebuilt. Turning it off leaves the language
				// untouched.
				_isMultiLang=value;
				if (_isMultiLang)
                {
					this._defaultLang = CyreDorUILang.RU;
					this._defaultLangStr = string.Empty;
                }
			}
		}

		//INFO язык по умолчанию
		[InspectorHidePrimary]
		[SerializeField]
		private CyreDorUILang _defaultLang = CyreDorUILang.RU;
		private string _defaultLangStr = string.Empty;
		[InspectorComment(CommentType.None, "!R")]
		[ShowInInspector]
		public CyreDorUILang defaultLang
		{
			get
			{
				return _defaultLang;
			}
			// Clears the cached string first, even when the new value is rejected. In
			// multi-language mode only RU is accepted and anything else is logged and ignored. In
			// single-language mode any value other than default(CyreDorUILang) replaces it.
			private set
			{
				this._defaultLangStr = string.Empty;

				if(_isMultiLang)
				{
					if(value == CyreDorUILang.RU)
					{
						_defaultLang = value;
					}
					else
					{
						Debug.LogError(MgUnityExtension.AddTime("AppSettings:DefaultLang: '") + value + "' no suppoerted value!");
					}
				}
				else
				{
					if(value != default(CyreDorUILang))
					{
						_defaultLang = value;
					}
				}
			}
		}
		public string defaultLangStr
		{
			get
			{
				// Rebuilt from defaultLang whenever the cache is empty. Both setters above clear
				// it, so the next read reflects the current language.
				if(string.IsNullOrEmpty(this._defaultLangStr))
					this._defaultLangStr = this.defaultLang.ConvertToString();
				return _defaultLangStr;
			}
			
		}

		//INFO Список поддерживаемых языков.
		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<CyreDorUILang, bool> _supportedLang;

		const int langCount = 18;
		[InspectorShowIf("_isMultiLang")]
		[ShowInInspector]
		public Dictionary<CyreDorUILang, bool> supportedLang
		{
			get { return this._supportedLang; }
			private set
			{
				// A null dictionary or one without exactly langCount (18) entries is ignored, so
				// the stored table keeps one flag per language.
				if(value != null && value.Count == langCount)
				{
					this._supportedLang = value;
				}
			}
		}

		[InspectorComment(CommentType.None, "Сайт: домашняя страница")]
		[InspectorMargin(12)]
		[ShowInInspector]
		public string uriHome
		{
			get
			{
				return "http://app-studio.example";
			}
		}
		[Obsolete("AppSettings.UI.Nested.cs - use property uriHome")]
		public string UrlHome
		{
			get
			{
				return uriHome;
			}
		}

		[ShowInInspector]
		[InspectorComment(CommentType.None, "Путь к текстовым assets в Resources")]
		public string uriTexts
		{
			get
			{
				return "UI/Texts/";
			}
		}
		[Obsolete("AppSettings.UI.Nested.cs - use property uriTexts")]
		public string UriTexts
		{
			get
			{
				return uriTexts;
			}
		}

		[InspectorComment(CommentType.None, "Путь к текстурам в Resources")]
		[ShowInInspector]
		public string uriTextures
		{
			get
			{
				return "UI/Textures/";
			}
		}
		[Obsolete("AppSettings.UI.Nested.cs - use property uriTextures")]
		public string UriTextures
		{
			get
			{
				return uriTextures;
			}
		}

		[InspectorComment(CommentType.None, "Путь к звуковым эффектам в Resources")]
		[ShowInInspector]
		public string uriSounds
		{
			get
			{
				return "UI/Sounds/";
			}
		}
		[Obsolete("AppSettings.UI.Nested.cs - use property uriSounds")]
		public string UriSounds
		{
			get
			{
				return uriSounds;
			}
		}

		[System.NonSerialized]
		private string _clickName = "SingleClick";

		[ShowInInspector]
		[InspectorComment(CommentType.None, "Имя аудиофайла клика")]
		public string clickName
		{
			get
			{
				return _clickName;
			}
			// A null or empty name resets to "SingleClick" instead of storing an empty string, so
			// uriClick always ends in a file name.
			private set
			{
				if(!string.IsNullOrEmpty(value))
				{
					_clickName = value;
				}
				else
				{
					_clickName = "SingleClick";
				}
			}
		}

		[ShowInInspector]
		public string uriClick
		{
			get
			{
				// Joins the sounds folder and clip name with no separator added; with the defaults
				// this gives "UI/Sounds/SingleClick".
				return this.uriSounds + this.clickName;
			}
		}

		/// <summary>
		/// Values from -2 to 300 are allowed in the inspector. Positive values are a count handed
		/// on to the screen sleep setting, while the negative ones select the special modes listed
		/// in the comment.
		/// </summary>
		[InspectorRange(-2, 300)]
		[InspectorComment(CommentType.None, "Screen SleepTimeout.NeverSleep = -1 or SleepTimeout.SystemSetting = -2")]
		public int sleepTimeout = -1;
	}

	[Serializable]
	public class EffectSettings
	{
		[InspectorTooltip("Параметры по умолчанию для ScreenFading")]
		public FadingParams fading;

		[InspectorTooltip("Параметры по умолчанию для фона затемнения Parental Gate")]
		public BackScreenParams parentalGateBackScreen;
	}
}
