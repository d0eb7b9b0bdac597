/*
 * Supplies foldout metadata kept in editor storage through the foldout serializer.
 */
namespace FullInspector.Internal {
    public class tkFoldoutMetadataProvider : fiPersistentEditorStorageMetadataProvider<tkFoldoutMetadata, tkFoldoutGraphMetadataSerializer> {
    }
}
