/*
 * Binds the generic graph metadata serializer to foldout metadata items.
 */
using System;

namespace FullInspector.Internal {
    [Serializable]
    public class tkFoldoutGraphMetadataSerializer : fiGraphMetadataSerializer<tkFoldoutMetadata> {
    }
}
