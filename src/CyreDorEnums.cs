/*
 * The app-wide enums the scripts share: interface language, app type, open-view flags, screen
 * aspect, platform, store, category and brand. Where the files spell one value in several ways
 * (RU, Russian, LANG_UI_RU), the spellings are aliases of one value.
 */
using System;

public enum CyreDorUILang
{
	None = 0, NULL = None, none = None,
	Russian = 1, RU = Russian, LANG_UI_RU = Russian,
	English = 2, EN = English, En = English, en_US = English, LANG_UI_EN = English,
	Chinese = 3, Cn = Chinese, LANG_UI_CH = Chinese,
	ChineseSimplified = 4, Cns = ChineseSimplified,
	Japanese = 5, Jp = Japanese,
}

public enum CyreDorType
{
	NULL = 0, Original, Lite, Full, FULL = Full, Demo, IAPApp, Single, Advert, Free, Paid, PaidParentalGate, Sale, iOS,
}

[Flags]
public enum CyreDorUIViewMode
{
	None = 0, NONE = None, Unknown = None,
	DummyView = 1 << 0,
	FadingView = 1 << 1,
	ParentalGateView = 1 << 2,
	InAppView = 1 << 3,
	InAppActionView = 1 << 4,
	BuyFullVersionView = 1 << 5,
	CrossPromotionView = 1 << 6,
	InfoView = 1 << 7,
	InfoWithInAppView = 1 << 8,
	AppLinksView = 1 << 9,
	PlayMakerView = 1 << 10,
}

public enum CyreDorAspectRatio { Aspect4x3, Aspect3x2, Aspect16x10, Aspect16x9, AspectOthers }

public enum CyreDorPlatform { Unknown, Android, IPhonePlayer, WSAPlayer, WebGLPlayer, OSXWebPlayer, OSXPlayer, WindowsPlayer, LinuxPlayer }

public enum CyreDorStore { GOOGLE_PLAY, APPLE_APP_STORE, AMAZON_APP_STORE, WINDOWS_STORE }

public enum CyreDorCategory { Kids, Education, Games }

public enum CyreDorBrand { TOK, Classic }

public enum CPStampAction { Show, Enabled, RemoteUpdateData }

public enum IAPAction { Close, Purchase, PurchaseAll, PurchaseFull, PurchasePick, PurchaseProduct, Restore }

public enum FVTAction { OpenApp, CloseUIView, CreateUIView }

public enum ParticliesKind { Balls, Baloons, Confetti }

/// <summary>Whether the cross-promotion stamp may be shown (enabled) and is shown now (show).</summary>
public struct CPStampState
{
	public bool enabled;
	public bool show;
}
