using UnityEngine;
using System.IO;

public static class IM_FileUtils
{
    static string _ProjectPath = null; // корневая папка проекта

    ///
    /// Возвращает имя папки, содержащей файл или папку, обозначенную строковым путем
    ///  <param name="path">Путь к файлу или папке</param>
    /// <param name="normalize_separator">
    /// Возвращаемый путь должен использовать прямые слеши вместо обратных.
    /// </param>
    /// <returns>
    /// Путь к папке, которая содержит файл или папку, указанную путем.
    /// </returns>

    public static string StripFilename(string path, bool normalize_separator = false)
    {
        string file_dir = Path.GetDirectoryName(path);

        if (normalize_separator)
        {
            file_dir = file_dir.Replace("\\", "/");
        }

        if (!string.IsNullOrEmpty(file_dir)
            && !file_dir.EndsWith("/")
            && !file_dir.EndsWith("\\"))
        {
            file_dir += "/";
        }

        return file_dir;
    }

    ///
    /// Разделить путь к файлу на две части - каталог/папку и имя файла.
    ///  <param name="path">Путь для разделения</param>
    ///  <param name="dir">Переменная для хранения папки</param>
    ///  <param name="file">Переменная для хранения имени файла</param>

    public static void SplitPath(string path, out string dir, out string file)
    {
        string ext;
        SplitPath(path, out dir, out file,out ext);
    }
    

    ///
    /// Разделить путь к файлу на каталог/папку, имя файла без расширения и расширение.
    ///  <param name="path">Путь файла</param>
    ///  <param name="dir">Переменная для хранения папки</param>
    ///  <param name="file">Переменная для хранения имени файла</param>
    ///  <param name="ext">Переменная для хранения расширения файла</param>

    public static void SplitPath(string path, out string dir, out string file, out string ext)
    {
        if (string.IsNullOrEmpty(path))
        {
            ext = string.Empty;
            file = string.Empty;
            dir = string.Empty;
        }
        else
        {
            ext = Path.GetExtension(path);
            file = Path.GetFileNameWithoutExtension(path);
            dir = Path.GetDirectoryName(path).Replace("\\", "/");
            if (!string.IsNullOrEmpty(dir)
                && !dir.EndsWith("/"))
            {
                dir = dir + "/";
            }
        }
    }

    ///
    /// Получите путь файла к указанному активу.
    ///  <param name="assetObject">Актив для запроса</param>

    public static string GetAssetPath(Object assetObject)
    {
        return null;
    }

    ///
    /// Получите путь файла к активу указанным идентификатором.
    ///  <param name="instanceID">Идентификатор запрашиваемого актива</param>

    public static string GetAssetPath(int instanceID)
    {
        return null;
    }

    ///
    /// Разделить путь актива на папку и имя файла.
    ///  <param name="assetObject">Актив, путь которого разделяется</param>
    ///  <param name="dir">Переменная для хранения папки</param>
    ///  <param name="file">Переменная для хранения имени файла</param>

    public static void SplitAssetPath(Object assetObject, out string dir, out string file)
    {
        string ext;
        
        SplitAssetPath(assetObject, out dir, out file, out ext);
    }

    ///
    /// Разделить путь к активу на папку, имя файла и расширение.
    ///  <param name="assetObject">Актив, путь которого разделяется</param>
    ///  <param name="dir">Переменная для хранения папки</param>
    ///  <param name="file">Переменная для хранения имени файла</param>
    ///  <param name="ext">Переменная для хранения расширения файла</param>

    public static void SplitAssetPath(Object assetObject, out string dir, out string file, out string ext)
    {
        SplitPath(GetAssetPath(assetObject), out dir, out file, out ext);
    }
    ///
    /// Разделить путь актива на папку и имя файла.
    ///  <param name="instanceID">Идентификатор актива, путь которого разделяется</param>
    ///  <param name="dir">Переменная для хранения папки части</param>
    ///  <param name="file">Переменная для хранения части имени файла</param>

    public static void SplitAssetPath(int instanceID, out string dir, out string file)
    {
        string ext;

        SplitAssetPath(instanceID, out dir, out file, out ext);
    }

    ///
    /// Разделяет путь актива на папку, имя файла и расширение.
    ///  <param name="instanceID">Идентификатор актива, путь которого разделяется</param>
    ///  <param name="dir">Переменная для хранения папки части</param>
    ///  <param name="file">Переменная для хранения имени файла</param>
    ///  <param name="ext">Переменная для хранения расширения файла</param>

    public static void SplitAssetPath(int instanceID, out string dir, out string file, out string ext)
    {
        SplitPath(GetAssetPath(instanceID), out dir, out file, out ext);
    }

    ///
    /// Получите корневую папку проекта.

    public static string ProjectPath
    {
        get { return _ProjectPath; }
    }

    ///
    /// Определяет, существует ли в проекте файл, указанный по пути.
    ///  <param name="path">Путь к файлу для проверки</param>

    public static bool AssetExists(string path)
    {
        return false;
    }
}
