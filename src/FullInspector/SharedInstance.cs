/*
 * Shared instance base class with Full Serializer fixed as its serializer.
 */
namespace FullInspector {
    public abstract class SharedInstance<T> : SharedInstance<T, FullSerializerSerializer> {
    }
}
