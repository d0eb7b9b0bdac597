/*
 * Holds the list of sibling app identifiers and the places it is stored. CreateInstance tries a
 * cached JSON file first, then a bundled text asset of the same name under Resources, and finally
 * a new empty instance, so callers always get a non-null object. SaveToFile writes to the fixed
 * local path and creates its folder first. dataVersion lets two states be compared to tell whether
 * the data changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalteRex.Services.DynamicLinks
{
    public class AppsIdState : MgBaseJSONData<AppsIdState>
    {
        public const string formatVersion = "-v1";
        public const string nestedFolder = "dynamiclinks";
        // Local save Nested in persistentDataPath
        public string schemaVersion = "20170128"; // yyyymmdd
        public string dataVersion = "-1"; // must be not equal "-1" by remote uri: check date change
        
        private static string _assetName = null;
        public static string assetName {
            get {
                if (_assetName == null) {
                    // Built once from the lowercase type name plus formatVersion, giving
                    // "appsidstate-v1". The local path, the remote address and the bundled
                    // resource name all use it.
                    _assetName = typeof(AppsIdState).Name.ToLower() + formatVersion;
                }
                return _assetName;
            }
        }
        
        private static string _defaultLocalUri;
        public static string defaultLocalUri {
            get {
                if (_defaultLocalUri == null) {
                    // Built once, for example as persistentDataPath followed by
                    // /dynamiclinks/appsidstate-v1.json.
                    _defaultLocalUri = Application.persistentDataPath + "/" + nestedFolder + "/" + assetName + ".json";
                }
                return _defaultLocalUri;
            }
        }
        
        private static string _defaultRemoteUri;
        public static string defaultRemoteUri {
            get {
                // Built lazily from the same asset name and extension as the local file.
                if (_defaultRemoteUri == null) {
                    _defaultRemoteUri = "https://updates.example/services/dynamiclinks/" + assetName + ".json";
                }
                return _defaultRemoteUri;
            }
        }

        public List<AppIdentifierInfo> identifiers = new List<AppIdentifierInfo>();

        /// <summary>
        /// Creates an instance of this class from default local uri.
        /// </summary>
        /// <returns> If the file path not exist or invalid, returns a new instance of this class.</returns>
        public static AppsIdState CreateDefaultInstance() {
            return CreateInstance(defaultLocalUri);
        }

        /// <summary>
        /// Creates an instance of this class from the specified uri in json format.
        /// </summary>
        /// <param name="uri">A path of a file to deserialize..</param>
        /// <returns> If the file path not exist or invalid, returns this new instance of this class.</returns>
        public static AppsIdState CreateInstance(string uri) {
            AppsIdState initialState = null;
            // A null or empty path skips the file. Whenever the file step leaves the state null,
            // the bundled asset is tried next.
            if (!string.IsNullOrEmpty(uri) && File.Exists(uri)) {
                // The file exists...
                initialState = CreateFromFile(uri);
            }
            
            if (initialState == null) {
                // Resources paths leave out the extension, so this loads
                // dynamiclinks/appsidstate-v1; its bytes are decoded as UTF-8 before parsing.
                TextAsset asset = Resources.Load<TextAsset>(nestedFolder +"/" + assetName);
                if (asset != null) {
                    // create from default asset
                    initialState = CreateFromString(System.Text.Encoding.UTF8.GetString(asset.bytes));
                }
            }
            
            if (initialState == null) {
                // return default
                return new AppsIdState();
            }
            
            return initialState;
        }

        /// <summary>
        /// Compare with the other state by dataVersion.
        /// </summary>
        /// <param name="otherState">Compare dataVersion of two states.</param>
        public bool isEqualVersion(AppsIdState otherState)
        {
            // Plain string equality; a null otherState throws a NullReferenceException.
            return this.dataVersion == otherState.dataVersion;
        }

        public bool SaveToFile()
        {
            string dirPath = Application.persistentDataPath + "/" + nestedFolder;
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            
            // The folder is created first because it does not exist on a fresh install, and the
            // file is always written to defaultLocalUri.
            return base.SaveToFile(defaultLocalUri, true);
        }
    }
}
