/*
 * Fades a full-screen GUITexture between the fade color and a fully transparent copy of it. Fading
 * only records the colors and arms the fade. The next Update captures the start time and lerps the
 * color each frame, and once the duration has passed it sets the end color and suspends itself.
 * When isAutoSetUIViewMode is set, the FadingView flag on AppState.uiViewMode is set at the start
 * and cleared at the end.
 */
using UnityEngine;

public class MgScreenFader : MonoBehaviour {
	public Mage.Effects.FadingParams	_fading;
	
		GUITexture	_guiTexture;
		bool		_suspend;			// フェード処理用フラグ
		bool		_isDone;
		bool		_start;
		float		_startTime;
		float		_endTime;
		float		_duration;
		Color		_colorFadeStart;
		Color		_colorFadeEnd;

	    // ゲームロジックステート情報
	    private AppState    _appState;

	    //------- )
	    //! フェード処理を開始
		public void Fading(Mage.Effects.FadingParams fadingParam) {

			// Copied so that later edits to the caller's params don't affect a running fade.
			_fading	= fadingParam.ShallowCopy();

			Color clear_color = _fading.color;
			clear_color.a = 0.0f;

			// The Out modes go from transparent to the fade color; every other mode goes from the
			// color to transparent.
			if(	_fading.mode == Mage.Effects.CyreDorFadingMode.Out ||
				_fading.mode == Mage.Effects.CyreDorFadingMode.OutContinued){
				_colorFadeStart = clear_color;
				_colorFadeEnd = _fading.color;
	            _guiTexture.color = clear_color;
			}else{
				_colorFadeStart = _fading.color;
				_colorFadeEnd = clear_color;
	            _guiTexture.color = _fading.color;
			}

	        if (!_guiTexture.enabled) {
	            _guiTexture.enabled = true;
			}

	        // UIの操作規制モードを開始
	        if (_fading.isAutoSetUIViewMode)
	        {
	            _appState.uiViewMode |= CyreDorUIViewMode.FadingView;
	        }

			_suspend	= false;
			_start		= true;
		}

	    void Awake ()
	    {
	        // Fading uses this texture and the AppState reference, so Awake must have run before
	        // it is called.
	        _guiTexture	= gameObject.GetComponent<GUITexture>();
	       
	        _guiTexture.pixelInset = new Rect (0f,0f,Screen.width,Screen.height);
	        _guiTexture.color = Color.clear;
	        _guiTexture.enabled = false;

	        _suspend	= true;
	        _isDone = false;

	        // ゲームロジックステート情報の参照を取得
	        _appState = AppState.instance;
	    }
	    
	    void Update ()
	    {
			if (_suspend) {
				return;
			}

			if(_start){
				_start = false;
				_startTime = Time.time;
				// Times are captured here rather than in Fading, so the fade starts on the first
				// Update after the request.
				_endTime = _startTime + _fading.duration;
				_duration = _endTime - _startTime;
			}

			var time = Time.time;
			if(time > _endTime){
				_guiTexture.color = _colorFadeEnd;
				_suspend = true;
	            
	            // UIの操作規制モードを終了
	            if (_fading.isAutoSetUIViewMode)
	            {
	                _appState.uiViewMode &= ~CyreDorUIViewMode.FadingView;
	            }

	            // Only None and Out disable the texture at the end; OutContinued leaves it
	            // enabled, covering the screen in the fade color.
	            if(_fading.mode == Mage.Effects.CyreDorFadingMode.None
				   ||_fading.mode == Mage.Effects.CyreDorFadingMode.Out){
					_isDone = true;
				}
			}else{
				// Example: a fade of duration 0.5 started at 10.0 gives t = 0.5 at time 10.25,
				// halfway between the start and end colors.
				_guiTexture.color = Color.Lerp(_colorFadeStart, _colorFadeEnd, (time - _startTime) / _duration);
			}

			if(_isDone){
				_guiTexture.enabled = false;				
				_isDone = false;
			}
		}

}
