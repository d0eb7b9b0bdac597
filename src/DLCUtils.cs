/*
 * Loads textures and text from local files and saves text back. PNG-style files are decoded by
 * LoadImage. For raw PVRTC-style files a fixed-size header is skipped and the rest is loaded as
 * raw texture data into a square texture, whose side is either passed in or derived from the file
 * length. Every loader catches all exceptions and returns a fallback, Texture2D.blackTexture or an
 * empty string, instead of throwing.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Linq;

/// <summary>
/// 本地资源加载相关的工具类
/// </summary>
public class DLCUtils
{
  //local load

  //没有设置mipmap:header 是67个字节
  private  const int headerSize = 67;   
  //设置习了mipmap:header 是52个字节
  private const int headerSizeMipMap = 52;

  /// <summary>
  /// 本地读取Texture2D二进制图片文件,这个图片文件需要是带图片文件的格式
  /// </summary>
  /// <param name="uri">Uri.</param>
  /// <param name="makeNoLongerReadable">If set to <c>true</c> make no longer readable.</param>
  public static Texture2D LocalLoadPNGTexture(string uri,bool makeNoLongerReadable= true)
  {
    try{
      Texture2D tex = null;

      byte[] fileData = File.ReadAllBytes(uri);
      if (fileData == null) {
        return tex;
      }
      const int texSize = 1;
      // The 1x1 size is a placeholder; LoadImage replaces it with the decoded image's dimensions.
      tex = new Texture2D(texSize, texSize);
      if (!tex.LoadImage(fileData)) { 
        Object.Destroy(tex);
        // On decode failure the temporary texture is destroyed and the built-in black texture is
        // returned instead, so callers still get a texture.
        tex = Texture2D.blackTexture;
      } else {
        // Passing true for makeNoLongerReadable releases the CPU-side copy, so the pixels cannot
        // be read back afterwards.
        tex.Apply(false, makeNoLongerReadable);
      }
      return tex;
    }catch{
      return Texture2D.blackTexture;
    }
  }

  /// <summary>
  /// 本地读取Texture2D二进制图片文件,这个图片文件需要是没有带图片文件的格式,也就是文件大小=宽x高
  /// </summary>
  /// <param name="uri">URI.</param>
  /// <param name="mipmap">If set to <c>true</c> mipmap.</param>
  /// <param name="makeNoLongerReadable">If set to <c>true</c> make no longer readable.</param>
  public static Texture2D LocalLoadPVRTexture(string uri, int textureSize=256, TextureFormat textureFormat = TextureFormat.PVRTC_RGBA4,bool mipmap = false, bool makeNoLongerReadable = true)
  {
    try{
      byte[] bytes = File.ReadAllBytes(uri);
      if (bytes == null)
      {
        return Texture2D.blackTexture;
      }
      var currentHeaderSize = mipmap ?  headerSizeMipMap : headerSize;
      // The remaining payload must match textureSize, textureFormat and mipmap, because
      // LoadRawTextureData expects data sized for that layout.
      var newBytes = bytes.Skip(currentHeaderSize).ToArray();
      Texture2D tex = new Texture2D(textureSize, textureSize, textureFormat, mipmap); 
      tex.LoadRawTextureData(newBytes);
      tex.Apply(mipmap, makeNoLongerReadable);
      return tex;
    }catch{
      return Texture2D.blackTexture;
    }
  }

  /// <summary>
  ///针对 MRPVR4的具体实现
  /// </summary>
  /// <param name="uri">URI.</param>
  /// <param name="makeNoLongerReadable">If set to <c>true</c> make no longer readable.</param>
  public static Texture2D LocalLoadPVR4Texture(string uri, bool makeNoLongerReadable= true)
  {
    try{
      byte[] bytes = File.ReadAllBytes(uri);
      if (bytes == null)
      {
        return Texture2D.blackTexture;
      }
      //计算出来长宽
      var textureSize = (int)Mathf.Sqrt((bytes.GetLength(0) - headerSize) * 2);
      if(!Mathf.IsPowerOfTwo(textureSize)){
        textureSize = 256;
      }
      var newBytes = bytes.Skip(headerSize).ToArray();
      Texture2D tex = new Texture2D(textureSize, textureSize, TextureFormat.PVRTC_RGBA4, false); 
      tex.LoadRawTextureData(newBytes);
      tex.Apply(false, makeNoLongerReadable);
      return tex;
    }catch{
      return Texture2D.blackTexture;
    }
  }
    // load file as string.
  public static string LocalLoadStringData(string uri)
  {
    try{
      byte[] bytes = File.ReadAllBytes(uri);
      if (bytes == null) {
        return string.Empty;
      }
      // Bytes are decoded as UTF-8; a missing or unreadable file gives an empty string, the same
      // result as an empty file.
      return Encoding.UTF8.GetString(bytes);
    }catch{
      return string.Empty;
    }
  }

  public static bool LocalSaveStringData(string uri, string stringData)
  {
    // Returns true only when the whole write completes; any exception is swallowed and reported as
    // false.
    bool isSuccessed = false;
    try{
      var bytes = Encoding.UTF8.GetBytes(stringData);
      File.WriteAllBytes(uri, bytes);
      isSuccessed = true;
    }catch{
      isSuccessed = false;
    }
    return isSuccessed;
}
}
