/*
 * Describes one app's identifiers for JSON loading. Serialized private fields hold shared and
 * platform-specific ids, and read-only properties pick which one callers get. Non-empty Android
 * values take precedence over the shared ones.
 */
using System;
using UnityEngine;

namespace ZalteRex.Services.DynamicLinks
{
    [Serializable]
    public class AppIdentifierInfo : MgBaseJSONData<AppIdentifierInfo>
    {
        [SerializeField]
        private string _tagName;
        
        /// <summary>
        /// Application short Bundle Id, example: geoanimals
        /// </summary>
        [SerializeField]
        private string _shortBundleId;

        /// <summary>
        /// Application Bundle Id
        /// </summary>
        [SerializeField]
        private string _bundleId;
        
        /// <summary>
        /// Android short Bundle Id, example: geoanimals
        /// </summary>
        [SerializeField]
        private string _androidShortBundleId = string.Empty;

        [SerializeField]
        private string _iosShortBundleId = string.Empty;

        /// <summary>
        /// Android App package name
        /// </summary>
        [SerializeField]
        private string _androidPackageName = string.Empty;
        
        /// <summary>
        /// IOS App Bundle Id
        /// </summary>
        [SerializeField]
        private string _iosBundleId = string.Empty;

        /// <summary>
        /// IOS App ID, example: id353463449
        /// </summary>
        [SerializeField]
        private string _appleId = string.Empty;
        
        public string shortBundleId {
            get {
                // A null or empty Android short id falls back to the shared one. For example,
                // _androidShortBundleId "" with _shortBundleId "geoanimals" gives "geoanimals".
                return string.IsNullOrEmpty(_androidShortBundleId) ? _shortBundleId : _androidShortBundleId;
            }
        }
        
        public string bundleId {
            get {
                // Same fallback: the Android package name when it is non-empty, otherwise the
                // shared _bundleId.
                return string.IsNullOrEmpty(_androidPackageName) ? _bundleId : _androidPackageName;
            }
        }

        public string appleId {
            get {
                return _appleId;
            }
        }
        
        /// <summary>
        /// Returns the same value as bundleId, so the Android package name comes first here too.
        /// </summary>
        public string appId {
            get {
                return bundleId;
            }
        }
        
        public string tagName {
            get {
                return _tagName;
            }
        }
    }
}
