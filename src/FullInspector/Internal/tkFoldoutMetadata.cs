/*
 * Holds inspector foldout state, plus a hidden component that stores it through the foldout
 * serializer.
 */
using System;
using UnityEngine;

namespace FullInspector.Internal {
    [Serializable]
    public class tkFoldoutMetadata : IGraphMetadataItemPersistent {
        public bool IsExpanded;

        /// <summary>
        /// Only collapsed foldouts are written out, because the method returns true only when
        /// IsExpanded is false.
        /// </summary>
        bool IGraphMetadataItemPersistent.ShouldSerialize() {
            return !IsExpanded;
        }
    }
    [AddComponentMenu("")]
    public class tkFoldoutMetadataStorageComponent : fiBaseStorageComponent<tkFoldoutGraphMetadataSerializer> { }
}
