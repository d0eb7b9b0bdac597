/*
 * Reports Full Serializer as both the default serializer provider and the only loaded one,
 * building a new one-element array on every read of the list.
 */
using System;
using FullInspector.Serializers.FullSerializer;

namespace FullInspector.Internal {
    public class fiLoadedSerializers : fiILoadedSerializers {
        public Type DefaultSerializerProvider {
            get {
                return typeof(FullSerializerMetadata);
            }
        }

        public Type[] AllLoadedSerializerProviders {
            get {
                return new Type[] {
                    typeof(FullSerializerMetadata),
                };
            }
        }
    }
}
