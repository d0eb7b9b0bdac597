/*
 * Stand-in for the FullInspector asset: its inspector attributes (no effect outside the editor),
 * the base classes the game derives from, and the serializer types they name. Fields marked
 * [ShowInInspector] are serialized by the stand-in's serializer (see UnityEngine/Serialization.cs),
 * [NotSerialized] ones are not, as FullInspector does.
 */
using System;
using UnityEngine;

namespace FullInspector
{
	public enum CommentType { None, Info, Warning, Error }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
	public sealed class InspectorCategoryAttribute : Attribute { public string Category; public InspectorCategoryAttribute(string category) { Category = category; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
	public sealed class InspectorCommentAttribute : Attribute
	{
		public string Comment; public CommentType Type;
		public InspectorCommentAttribute(string comment) { Comment = comment; }
		public InspectorCommentAttribute(CommentType type, string comment) { Type = type; Comment = comment; }
	}
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorDisabledAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorDividerAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorHeaderAttribute : Attribute { public string Header; public InspectorHeaderAttribute(string header) { Header = header; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorHideIfAttribute : Attribute { public string ConditionalMemberName; public InspectorHideIfAttribute(string name) { ConditionalMemberName = name; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorShowIfAttribute : Attribute { public string ConditionalMemberName; public InspectorShowIfAttribute(string name) { ConditionalMemberName = name; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorHidePrimaryAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorIndentAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorMarginAttribute : Attribute { public int Margin; public InspectorMarginAttribute(int margin) { Margin = margin; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorNameAttribute : Attribute { public string DisplayName; public InspectorNameAttribute(string name) { DisplayName = name; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorOrderAttribute : Attribute { public double Order; public InspectorOrderAttribute(double order) { Order = order; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorRangeAttribute : Attribute { public float Min, Max; public InspectorRangeAttribute(float min, float max) { Min = min; Max = max; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class InspectorTooltipAttribute : Attribute { public string Tooltip; public InspectorTooltipAttribute(string tooltip) { Tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] public sealed class ShowInInspectorAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class NotSerializedAttribute : Attribute { }

	/// <summary>
	/// These serializer classes have no members here, unlike FullInspector's, whose BaseSerializer
	/// declares the serialize and deserialize methods.
	/// </summary>
	public abstract class BaseSerializer { }
	public sealed class FullSerializerSerializer : BaseSerializer { }

	/// <summary>Base of plain serialized objects that FullInspector draws.</summary>
	[Serializable]
	public abstract class BaseObject { }

	public abstract class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
	{
		/// <summary>
		/// Awake does nothing in this stub, whereas FullInspector's BaseBehavior restores the
		/// object's serialized state in Awake.
		/// </summary>
		protected virtual void Awake() { }
	}
	public abstract class BaseScriptableObject<TSerializer> : ScriptableObject where TSerializer : BaseSerializer { }
	public abstract class SharedInstance<T, TSerializer> : BaseScriptableObject<TSerializer> where TSerializer : BaseSerializer
	{
		public T Instance;
	}

	public interface tkContextLabelRequest { GUIContent Label { get; set; } }
	public class tk<T, TContext> { }
}

namespace FullInspector.Internal
{
	public interface fiILoadedSerializers
	{
		Type DefaultSerializerProvider { get; }
		Type[] AllLoadedSerializerProviders { get; }
	}
	public interface IGraphMetadataItemPersistent { bool ShouldSerialize(); }
	[Serializable] public class fiGraphMetadataSerializer<TPersistentData> where TPersistentData : IGraphMetadataItemPersistent { }
	public class fiBaseStorageComponent<T> : MonoBehaviour { }
	public class fiPersistentEditorStorageMetadataProvider<TItem, TStorage> where TItem : new() where TStorage : new() { }
}

namespace FullInspector.Serializers.FullSerializer
{
	public class FullSerializerMetadata { }
}
