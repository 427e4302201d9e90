using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
    [UaTypeDefinition(NodeId = 62, NamespaceUri = Namespaces.OpcUa)]
    public class BaseVariableEntity
    {
        #region Public Properties
        /// <summary>
        ///  Property for Value Attribute.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa, IsValue = true)]
        public object Value { get; set; }
        #endregion
    }
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
    [UaTypeDefinition(NodeId = 63, NamespaceUri = Namespaces.OpcUa)]
    public class BaseDataVariableEntity : BaseVariableEntity
    {

    }
    #region AudioVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 17986, NamespaceUri = Namespaces.OpcUa)]
	public class AudioVariableEntity : BaseDataVariableEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for Value Attribute.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa , IsValue = true)]
		public new byte[] Value
		{
			// Shares its storage with BaseVariableEntity.Value. Code holding this object as a base
			// type reads and writes the same value as a plain object, with no type check.
			get
			{
				// Throws InvalidCastException if the stored value is not a byte array, for example
				// a value written through the base property.
				return (byte[])((object)base.Value);
			}
			set
			{
				base.Value = value;
			}
		}

		/// <summary>
		///  Property for AgencyId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string AgencyId { get; set; }

		/// <summary>
		///  Property for ListId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ListId { get; set; }

		/// <summary>
		///  Property for VersionId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string VersionId { get; set; }

        #endregion

    }
    #endregion

    #region ConditionVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
    [UaTypeDefinition(NodeId = 9002, NamespaceUri = Namespaces.OpcUa)]
    public class ConditionVariableEntity : BaseDataVariableEntity
    {
        #region Public Properties
        /// <summary>
        ///  Property for SourceTimestamp.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public System.DateTime SourceTimestamp { get; set; }

        #endregion
    }
    #endregion

    #region ConditionVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
    public class ConditionVariableEntity<T> : ConditionVariableEntity
    {
        #region Public Properties
        /// <summary>
        ///  Property for Value Attribute.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa, IsValue = true)]
        public new T Value
        {
            get
            {
                // Reads the untyped value kept by the base class, which the setter below also
                // writes.
                object value = base.Value;

                // A missing value becomes default(T). For T = int the getter returns 0, and for a
                // reference type it returns null, so unboxing never sees null when T is a value
                // type.
                if (value == null)
                {
                    value = default(T);
                }

                // Unboxing needs the exact stored type. A boxed int read with T = long throws
                // InvalidCastException.
                return (T)value;
            }
            set
            {
                // Stores T boxed, so for a value-type T, writing default(T) stores a value (for
                // example 0), not null.
                base.Value = value;
            }
        }

        #endregion
    }
    #endregion

    #region StateVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2755, NamespaceUri = Namespaces.OpcUa)]
	public class StateVariableEntity : BaseDataVariableEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for Value Attribute.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa , IsValue = true)]
		public new LocalizedText Value
		{
			get
			{
                // Throws InvalidCastException when the base value holds any other type.
                // TransitionVariableEntity.Value below casts in the same way.
                return (LocalizedText)((object)base.Value);
			}
			set
			{
                base.Value = value;
			}
		}

		/// <summary>
		///  Property for EffectiveDisplayName.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText EffectiveDisplayName { get; set; }

		/// <summary>
		///  Property for Id.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public object Id { get; set; }

		/// <summary>
		///  Property for Name.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public QualifiedName Name { get; set; }

		/// <summary>
		///  Property for Number.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public uint? Number { get; set; }

        #endregion

    }
    #endregion

    #region FiniteStateVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2760, NamespaceUri = Namespaces.OpcUa)]
	public class FiniteStateVariableEntity : StateVariableEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for Id.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public new NodeId Id
		{
			// Narrows the base Id to NodeId. Both properties share one stored value, so a
			// non-NodeId written through the base Id makes this getter throw InvalidCastException.
			get
			{
				return (NodeId)((object)base.Id);
			}
			set
			{
				base.Id = value;
			}
		}

        #endregion

    }
    #endregion

    #region TwoStateVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 8995, NamespaceUri = Namespaces.OpcUa)]
	public class TwoStateVariableEntity : StateVariableEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for EffectiveTransitionTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime? EffectiveTransitionTime { get; set; }

		/// <summary>
		///  Property for FalseState.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText FalseState { get; set; }

		/// <summary>
		///  Property for Id.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public new bool Id
		{
			get
			{
				// Unboxes without a null check. An unset Id makes this getter throw, and any
				// stored type other than bool throws InvalidCastException.
				return (bool)((object)base.Id);
			}
			set
			{
                // Stores the bool boxed in the shared base Id, so reading the base Id afterwards
                // yields a boxed bool.
                base.Id = value;
			}
		}

		/// <summary>
		///  Property for TransitionTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime? TransitionTime { get; set; }

		/// <summary>
		///  Property for TrueState.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText TrueState { get; set; }

        #endregion

    }
    #endregion

    #region TransitionVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2762, NamespaceUri = Namespaces.OpcUa)]
	public class TransitionVariableEntity : BaseDataVariableEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for Value Attribute.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa , IsValue = true)]
		public new LocalizedText Value
		{
			get
			{
                return (LocalizedText)((object)base.Value);
			}
			set
			{
                base.Value = value;
			}
		}

		/// <summary>
		///  Property for EffectiveTransitionTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime? EffectiveTransitionTime { get; set; }

		/// <summary>
		///  Property for Id.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public object Id { get; set; }

		/// <summary>
		///  Property for Name.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public QualifiedName Name { get; set; }

		/// <summary>
		///  Property for Number.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public uint? Number { get; set; }

		/// <summary>
		///  Property for TransitionTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime? TransitionTime { get; set; }

        #endregion

    }
    #endregion

    #region FiniteTransitionVariableEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2767, NamespaceUri = Namespaces.OpcUa)]
	public class FiniteTransitionVariableEntity : TransitionVariableEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for Id.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public new NodeId Id
		{
			// Narrows TransitionVariableEntity.Id to NodeId. A value of another type stored
			// through the base property throws InvalidCastException here.
			get
			{
				return (NodeId)((object)base.Id);
			}
			set
			{
				base.Id = value;
			}
		}

        #endregion

    }
    #endregion

    #region PropertyEntity Class
    /// <summary>
    /// The type definition for the VariableNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 68, NamespaceUri = Namespaces.OpcUa)]
	public class PropertyEntity : BaseVariableEntity
	{

    }
    #endregion

}
