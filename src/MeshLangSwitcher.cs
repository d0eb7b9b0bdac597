/*
 * Swaps a renderer's mesh and textures for the current UI language by loading Resources assets
 * named after the object and the language. DoInitAwake builds the path prefixes from the root
 * folders and the object name. Each language change loads the mesh and the texture, falling back
 * first to the universal language and then to the default language.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class MeshLangSwitcher : BaseLangSwitcher
{
  public string rootTextureLocation = "UI/Textures";
  public string rootMeshLocation = "UI/Meshes";
  public string suffixTextureUri { set { _suffixTextureUri = value; } get { return _suffixTextureUri; } } private string _suffixTextureUri = string.Empty;
  public string suffixMeshUri { set { _suffixMeshUri = value; } get { return _suffixMeshUri; } } private string _suffixMeshUri = string.Empty;
  private Renderer _renderer;

  protected override void DoInitAwake()
  {
    _renderer = this.GetComponent<Renderer>();
    // Example: an object named Title under the default root gets the prefix UI/Textures/Title_, so
    // a language named X loads UI/Textures/Title_X.
    _suffixTextureUri = rootTextureLocation + "/" + this.name + "_";
    _suffixMeshUri = rootMeshLocation + "/" + this.name + "_";
  }

  protected override void OnChangeLangUI(CyreDorUILang newLang)
  {
    //   задача добрать корректный язык из надоров текстур LangUI
    var langStr = newLang == CyreDorUILang.none ? AppConfig.langToUniAssets : newLang.ToString();
    
    string suffixMeshUri = string.Empty;
    if (!string.IsNullOrEmpty(rootMeshLocation))
    {
      // The mesh path appends AppConfig's mesh suffix. A missing mesh is retried with the
      // universal language, then with the default language string.
      suffixMeshUri = _suffixMeshUri + langStr + AppConfig.sufixToMesh;
      Mesh mesh = Resources.Load<Mesh>(suffixMeshUri);
      if (mesh == null)
      {
        langStr = AppConfig.langToUniAssets;
        suffixMeshUri = _suffixMeshUri + langStr + AppConfig.sufixToMesh;
        mesh = Resources.Load<Mesh>(suffixMeshUri);
        if (mesh == null)
        {
          langStr = AppSettings.instance.ui.defaultLangStr;
          suffixMeshUri = _suffixMeshUri + langStr + AppConfig.sufixToMesh;
          mesh = Resources.Load<Mesh>(suffixMeshUri);
        }
      }
      if (mesh != null)
      {
        // A MeshFilter is added if absent. If all three loads fail, the current mesh stays as it
        // is.
        var meshFilter = this.GetComponent<MeshFilter>();
        if (meshFilter == null)
          meshFilter = this.gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = mesh;
      }
    }


    if (!string.IsNullOrEmpty(rootTextureLocation))
    {
      if (_renderer == null)
        _renderer = this.GetComponent<Renderer>();
      if (_renderer != null)
      {
        // Reading material gives this renderer its own material instance, so other objects sharing
        // the material keep their texture.
        var m_mat = _renderer.material;

        // The language is recomputed because the mesh fallback may have changed langStr.
        langStr = newLang == CyreDorUILang.none ? AppConfig.langToUniAssets : newLang.ToString();
        string suffixTextureUri = _suffixTextureUri + langStr;
        Texture2D m_tex = Resources.Load<Texture2D> (suffixTextureUri);
        if (m_tex == null) {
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

        m_mat.mainTexture = m_tex;

        string _propAlpha = string.Empty;
        // Finds the first alpha property from AppConfig's list that the shader has. It then
        // receives the alpha-suffixed texture for the same language the main texture resolved to.
        for (var i = 0; i < AppConfig.propAlphaTextureInShader.Length; i++)
        {
          if (m_mat.HasProperty(AppConfig.propAlphaTextureInShader[i]))
          {
            _propAlpha = AppConfig.propAlphaTextureInShader[i];
            break;
          }
        }

        if (!string.IsNullOrEmpty(_propAlpha))
        {
          suffixTextureUri = _suffixTextureUri + langStr + AppConfig.sufixToAlphaTexture;
          m_tex = Resources.Load<Texture2D> (suffixTextureUri);
          m_mat.SetTexture (_propAlpha, m_tex);
        }
      }
    }
  }
}
