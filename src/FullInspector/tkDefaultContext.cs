/*
 * Provides a context that carries only a label, and a tk shorthand that fixes this context so
 * callers supply just the target type.
 */
using UnityEngine;

namespace FullInspector {
    /// <summary>
    /// The default empty annotation value that contains only a name.
    /// </summary>
    public class tkDefaultContext : tkContextLabelRequest {
        /// <summary>
        /// The desired name for this context.
        /// </summary>
        public GUIContent Label {
            get; set;
        }
    }

    /// <summary>
    /// A tk that uses the default context.
    /// </summary>
    public class tk<T> : tk<T, tkDefaultContext> { }
}
