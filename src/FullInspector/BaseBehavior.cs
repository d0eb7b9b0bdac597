/*
 * Behaviour base class with Full Serializer fixed as its serializer.
 */
namespace FullInspector {
    public abstract class BaseBehavior : BaseBehavior<FullSerializerSerializer> {
    }
}
