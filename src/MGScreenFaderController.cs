/*
 * Singleton front end for screen fades. Each Run overload updates the fade parameters, sets the
 * FadingView flag when asked, and calls OnFading. On first use OnFading creates the fader object
 * from the "UI/MgScreenFader" resource, then hands the parameters to its MgScreenFader component.
 * OnFading is also registered at Awake as the handler for the "mg_uiRunFading" message and removed
 * on destroy.
 */
using UnityEngine;

public class MgScreenFaderController : GlobalSingletonBehaviour <MgScreenFaderController> {
	//! フェード効果パラメータ
	public Mage.Effects.FadingParams fadingParams;

	// ステージのフェードイン時にインスタンシエイトしたフェードの参照
	private GameObject _hFader;

	//------- )
	//! ゲーム中エフェクトの再生をすべて止める
    public static void Stop( )
    {
		var appState = AppState.instance;
        appState.uiViewMode &= ~CyreDorUIViewMode.FadingView;
		
		MgScreenFaderController.Release(false);
    }
  
	//------- )
	//! フェードを開始
    public static void Run( Mage.Effects.FadingParams aFadingParams )
    {
		// UIの操作規制モードを開始
        if (aFadingParams.isAutoSetUIViewMode)
        {
			var appState = AppState.instance;
            appState.uiViewMode |= CyreDorUIViewMode.FadingView;
        }

        MgScreenFaderController controller = MgScreenFaderController.instance;
		if(controller != null){
			// The caller's params are copied, so changes the caller makes afterwards don't reach
			// this controller.
			controller.fadingParams = aFadingParams.ShallowCopy();
			controller.OnFading(controller.fadingParams.mode);
		}else{
	        // UIの操作規制モードを終了
	        if (aFadingParams.isAutoSetUIViewMode)
	        {
				// With no controller instance no fade runs, so the flag set above is cleared
				// again.
				var appState = AppState.instance;
				appState.uiViewMode &= ~CyreDorUIViewMode.FadingView;
			}
		}
	}

	//------- )
	//! フェードを開始
    public static void Run( Mage.Effects.CyreDorFadingMode mode,float duration = -1)
    {
		// UIの操作規制モードを開始
		if(AppSettings.instance.effect.fading.isAutoSetUIViewMode){
			// This overload decides the flag from the global settings, not from the controller's
			// own fadingParams, which still go to the fader.
			var appState = AppState.instance;
			appState.uiViewMode |= CyreDorUIViewMode.FadingView;
		}

		MgScreenFaderController controller = MgScreenFaderController.instance;
		if(controller != null){
			// A duration of zero or less, including the default -1, falls back to the settings
			// duration.
			if(duration >	0){
				controller.fadingParams.duration = duration;
			}else{
				controller.fadingParams.duration = AppSettings.instance.effect.fading.duration;
			}
			controller.OnFading(mode);
		}else{
	        // UIの操作規制モードを終了
	        if (AppSettings.instance.effect.fading.isAutoSetUIViewMode)
	        {
				var appState = AppState.instance;
				appState.uiViewMode &= ~CyreDorUIViewMode.FadingView;
			}
		}
	}

	//------- )
	// モード指定要求、フェード開始処理
    private void
    OnFading(Mage.Effects.CyreDorFadingMode fadingMode)
    {
		// フェード生成
		if(_hFader == null){
			// The fader is created once and reused; if loading or instantiating fails, the request
			// returns without a fade.
			var obj = Resources.Load<GameObject>("UI/MgScreenFader");
			if(obj != null){
		        _hFader = Instantiate(obj);
			}

			if(_hFader == null){
				return;			// 生成失敗
			}

	        _hFader.name = AppConfig.prefixFVTAutoObject + obj.name;
		}
    
		MgScreenFader fadercom = _hFader.GetComponent<MgScreenFader>();
		if(fadercom == null){
			return;	
		}
			
		// 生成成功の場合は更新処理を開始する
		fadingParams.mode = fadingMode;
		fadercom.Fading(fadingParams);
	}
		
	//------- ) MonoBehaviour のコールバック

    protected override void DoAwake()
    {
    		base.DoAwake();
        	// jsonから数値を設定
	    	fadingParams = AppSettings.instance.effect.fading.ShallowCopy();

            // 関連イベントに自分を登録
            Messenger.AddListener<Mage.Effects.CyreDorFadingMode>( "mg_uiRunFading", OnFading );
    }

    protected override void DoDestroy()
    {
            // 関連メッセージ登録を削除
            if (Messenger.eventTable.ContainsKey("mg_uiRunFading"))
            {
                Messenger.RemoveListener<Mage.Effects.CyreDorFadingMode>("mg_uiRunFading", OnFading);
            }
    }
}
