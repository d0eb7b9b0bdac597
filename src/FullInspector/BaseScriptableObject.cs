/*
 * ScriptableObject base class with Full Serializer fixed as its serializer.
 */
namespace FullInspector {
    public abstract class BaseScriptableObject : BaseScriptableObject<FullSerializerSerializer> {
    }
}
