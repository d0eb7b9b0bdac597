/*
 * Runs two download jobs on the DLCLoader base. CPAppInfoLoader requests three config URLs, saves
 * a downloaded config whose BundleId differs from the loaded one, and stops the rest of its batch.
 * CPAppImagesLoader downloads one PNG per id in the new holder's LoadingShortBundleIds into the
 * local new folder. Each item handler sets the retry and break flags, which DoAfterLoadingPackage
 * reads to broadcast AfterDone or AfterBreak on "mg_cpRemoteUpdateData" with the job's actionName.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class CPAppImagesLoader : DLCLoader
{
    public const string actionName = "CPAppImagesLoader";

	#region Base public methods...
    
    /// <summary>
    /// Maps each load-list id to a remote PNG path; for example, id abc maps to
    /// {remote}/Textures/abc.png.
    /// </summary>
    internal static void Run()
    {
        string _remote_uri = CPStateController.instance.remoteCPUri;
        CP31AppDataHolder _new_appDataHolder = CPStateController.instance.appDataHolderNew;

        Dictionary<string, string> _requestToDownloadContent = new Dictionary<string, string>(CP31AppDataHolder.capacityAppItem);
        int cntLoad = _new_appDataHolder.LoadingShortBundleIds.Count;
        for (int i = 0; i < cntLoad; i++)
        {
            string short_bundle = _new_appDataHolder.LoadingShortBundleIds[i];
            _requestToDownloadContent.Add(short_bundle, string.Format("{0}/Textures/{1}.png", _remote_uri, short_bundle));
            Debug.Log("DoAfterLoadingPackage: " + short_bundle + " : " + _remote_uri + "/Textures/" + short_bundle + ".png");
        }
        RunLoader<CPAppImagesLoader>(_requestToDownloadContent, 200e-3f, 5, 5.0f, AppSettings.instance.cp.waitBeforeCompleteImagesLoading);
    }

	#endregion

	#region Protected & private methods...
    
    string _localUri = string.Empty;

    protected override void DoBeforeRetryLoadingPackage()
    {
        base.DoBeforeRetryLoadingPackage();
    }

    protected override void DoAfterLoadingItem(string key, WWW www)
    {
        try
        {
            // Cached on the first item and reset in DoAfterLoadingPackage, so each run reads the
            // folder path once.
            if (string.IsNullOrEmpty(_localUri))
                _localUri = CPStateController.instance.localNewCPUri;

            if (string.IsNullOrEmpty(www.error))
            {
                string _bundlesUri = _localUri + "/" + key + AppConfig.imageFileExt;
                // Keys come from the downloaded config, so the target path is checked to stay
                // inside the local folder before writing.
                if (!IsInsideFolder(_localUri, _bundlesUri))
                {
                    Debug.LogWarning("CPAppItemLoader: skipped item outside of local folder: " + key);
                    return;
                }
                File.WriteAllBytes(_bundlesUri, www.bytes);
                Debug.Log("CPAppItemLoader: " + _bundlesUri + " www: " + www.size);
            }
            else
            {
                // A failed download only requests a retry; an exception below also breaks the
                // package request.
                _isRetryLoad = true;
            }
        }
        catch
        {
            _isRetryLoad = true;
            _isBreakPackRequest = true;
        }
    }
    
    /// <summary>
    /// Normalizes the folder to end in exactly one separator before the prefix test, so folder
    /// /data/cp does not match /data/cp2/a.png.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        string fullFolder = Path.GetFullPath(folder + "/").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullFolder, System.StringComparison.Ordinal);
    }

    protected override void DoAfterLoadingPackage()
    {
        _localUri = string.Empty;

        ActionState ls = _isRetryLoad || _isBreakPackRequest ? ActionState.AfterBreak : ActionState.AfterDone;
        Messenger.Broadcast<ActionState, string>("mg_cpRemoteUpdateData", ls, actionName);
        Debug.Log("CPAppImagesLoader:DoAfterLoadingPackage:MainThread sync operation done...".AddTime());
    }

	#endregion

}

// Just load or save config. No objects created on scene
public class CPAppInfoLoader : DLCLoader
{
	#region Constants & Structs & Enums...

    public const string actionName = "CPAppInfoLoader";
    
	const string sectionCommonConfig = "config";
    const string sectionCatConfig    = "catconfig";
    const string sectionAppConfig    = "appconfig";

    /// <summary>
    /// 32 MiB (33,554,432 bytes) must be free for a new config to count as done.
    /// </summary>
    const long minFreeDiskSpace = 32 * 1024 * 1024;

	#endregion

    #region Properties & members ...
    
    /// <summary>
    /// Stays true until a config with a new BundleId is saved. While it is false, later items are
    /// ignored; if it is still true at the end, the package reports AfterBreak.
    /// </summary>
    bool _skipedContent = true;
    
    #endregion

    #region Base public methods...

    /// <summary>
    /// Requests are keyed by section name; DoAfterLoadingItem uses the key to decide which failures
    /// request a retry.
    /// </summary>
    internal static void Run(string uriAppConfig, string uriCatConfig, string uriCommonConfig)
    {
        Dictionary<string, string> _requestToDownloadContent = new Dictionary<string, string>(3);
        _requestToDownloadContent.Add(sectionAppConfig, uriAppConfig);
        _requestToDownloadContent.Add(sectionCatConfig, uriCatConfig);
        _requestToDownloadContent.Add(sectionCommonConfig, uriCommonConfig);
        RunLoader<CPAppInfoLoader>(_requestToDownloadContent, 200e-3f, 5, 5.0f);
    }

    #endregion

	#region Protected & private methods...
    
    protected override void DoAfterLoadingItem(string key, WWW www)
    {
        if (_isBreakPackRequest || !_skipedContent)
            return;

        // Only failures on the "config" entry request a retry; failures on the other two are
        // ignored.
        bool reportCommonJson = key == sectionCommonConfig;
        try
        {
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                if (reportCommonJson)
                    _isRetryLoad = true;
                return;
            }

            CPStateController scps = CPStateController.instance;
            string dataBundleFolder = scps.localNewCPUri;
            // The local new folder is emptied and recreated for every successfully downloaded
            // item, before its text is parsed.
            if (Directory.Exists(dataBundleFolder))
                Directory.Delete(dataBundleFolder, true);

            Directory.CreateDirectory(dataBundleFolder);

            byte[] ba = www.bytes;
            Debug.Log("json:" + System.Text.Encoding.UTF8.GetString(ba));
            string text = UTF8Encoding.UTF8.GetString(ba);
            CP31AppDataHolder _appDataHolder = CP31AppDataHolder.CreateInstance(text);
            if (_appDataHolder == null)
            {
                if (reportCommonJson)
                    _isRetryLoad = true;
                return;
            }

            // A different BundleId means new content: the raw bytes are saved, the rest of the
            // batch is stopped, and any retry request from earlier items is cleared.
            if (_appDataHolder.BundleId != scps.appDataHolder.BundleId)
            {
                string bundlesUri = scps.localNewCPConfigUri;
                File.WriteAllBytes(bundlesUri, ba);
                _skipedContent = false;
                _isBreakPackRequest = true;
                _isRetryLoad = false;

                Debug.Log("CPAppInfoLoader:save: ".AddTime() + bundlesUri);
            }
            else
            {
                _skipedContent = true;
            }
        }
        catch
        {
            if (reportCommonJson)
                _isRetryLoad = true;
        }
    }

    protected override void DoAfterLoadingPackage()
    {
        // Nothing new or a pending retry counts as a break; only then is the disk-space check
        // skipped.
        bool _wasAbort = _skipedContent || _isRetryLoad;
        if (!_wasAbort)
        {
            _wasAbort = SysUtilsProxy.freeDiskSpace < minFreeDiskSpace;
            if (_wasAbort)
                Debug.LogError("CPAppInfoLoader:DoAfterLoadingPackage: NOT ENOUGH DISK SPACE!");
        }

        ActionState ls = _wasAbort ? ActionState.AfterBreak : ActionState.AfterDone;
        Messenger.Broadcast<ActionState, string>("mg_cpRemoteUpdateData", ls, actionName);
    }

	#endregion

}
