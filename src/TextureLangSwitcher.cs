/*
 * Replaces the renderer's main texture with a per-language texture from Resources, falling back to
 * the universal language and then to the default language. With splitPlatform, the path prefix is
 * nested under platform and app-store folders.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class TextureLangSwitcher : BaseLangSwitcher
{
	public bool splitPlatform;
	public string rootLocation = "UI/Textures";
	public string suffixTextureUri { set { _suffixTextureUri = value; } get { return _suffixTextureUri; } } private string _suffixTextureUri = string.Empty;
	private Renderer _renderer;

  protected override void DoInitAwake()
  {
    _renderer = this.GetComponent<Renderer>();
    // The prefix ends with the object name and an underscore, so the language string can be
    // appended.
    if (splitPlatform)
      _suffixTextureUri = MgUnityHelper.platform.ConvertToString() + "/" + PrjSettings.instance.activePlatformSettings.appStore.ConvertToString() + "/" + rootLocation + "/" + this.name + "_";
    else
      _suffixTextureUri = rootLocation + "/" + this.name + "_";
  }

  protected override void OnChangeLangUI(CyreDorUILang newLang)
  {
    if (string.IsNullOrEmpty(rootLocation))
      return;

    //   задача добрать корректный язык из надоров текстур LangUI
    string langStr = newLang == CyreDorUILang.none ? AppConfig.langToUniAssets : newLang.ToString();

    string suffixTextureUri = _suffixTextureUri + langStr;
    Texture2D m_tex = Resources.Load<Texture2D> (suffixTextureUri);
    if (m_tex == null) {
      // The universal retry is skipped when the universal language was already the first attempt.
      if (langStr != AppConfig.langToUniAssets)
      {
        langStr = AppConfig.langToUniAssets;
        suffixTextureUri = _suffixTextureUri + langStr;
        m_tex = Resources.Load<Texture2D> (suffixTextureUri);
      }
      if (m_tex == null) {
        langStr = AppSettings.instance.ui.defaultLangStr;
        suffixTextureUri = _suffixTextureUri + langStr;
        m_tex = Resources.Load<Texture2D> (suffixTextureUri);
      }
    }

		// If no texture is found, the material is left untouched.
		if (m_tex != null)
		{
      if (_renderer == null)
        _renderer = this.GetComponent<Renderer>();
      if (_renderer != null)
      {
        var m_mat = _renderer.material;
        m_mat.mainTexture = m_tex;

        string _propAlpha = string.Empty;
        for (var i = 0; i < AppConfig.propAlphaTextureInShader.Length; i++)
        {
          if (m_mat.HasProperty(AppConfig.propAlphaTextureInShader[i]))
          {
            _propAlpha = AppConfig.propAlphaTextureInShader[i];
            break;
          }
        }

        // The alpha texture uses the language that finally resolved plus AppConfig's alpha suffix.
        // It goes into the first shader property from AppConfig's list that the material has.
        if (!string.IsNullOrEmpty(_propAlpha))
        {
          suffixTextureUri = _suffixTextureUri + langStr + AppConfig.sufixToAlphaTexture;
          m_tex = Resources.Load<Texture2D>(suffixTextureUri);
          m_mat.SetTexture(_propAlpha, m_tex);
        }
			}
		}
	}
}
