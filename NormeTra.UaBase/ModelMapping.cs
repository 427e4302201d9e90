/*
 * Describes one binding between an address (a browse path or a NodeId) and a value source, plus
 * the attributes that mark classes and properties for ModelMapper. BrowsePath, AttributeId,
 * DataType, AccessLevel, Instance and FieldType have internal setters and are filled by
 * ModelMapper; NodeId, StatusCode and MappingData can be set from outside.
 */
using System;

namespace NormeTra.UaBase
{
    public class ModelMapping : IFormattable
    {
        #region Constructors

        public ModelMapping()
        {
            AttributeId = Attributes.Value;
        }

        public ModelMapping(QualifiedName[] browseNames)
        {
            BrowsePath  = browseNames;
            AttributeId = Attributes.Value;
        }

        /// <summary>
        /// Builds one QualifiedName per string, all in the same namespace index; a null array
        /// leaves BrowsePath null.
        /// </summary>
        public ModelMapping(ushort namespaceIndex, params string[] browseNames)
        {
            if (browseNames != null)
            {
                BrowsePath  = new QualifiedName[browseNames.Length];

                for (int ii = 0; ii < browseNames.Length; ii++)
                {
                    BrowsePath[ii] = new QualifiedName(browseNames[ii], namespaceIndex);
                }
            }

            AttributeId = Attributes.Value;
        }
        #endregion

        public override string ToString()
        {
            return ToString(null, null);
        }
        
        /// <summary>
        /// The format arguments are ignored. The browse path is preferred over the NodeId, and with
        /// neither the text (empty) is returned.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (BrowsePath != null)
            {
                return AbsoluteName.ToString(BrowsePath);
            }

            if (NodeId != null)
            {
                return NodeId.ToString(null, null);
            }

            return "(empty)";
        }
        
        public QualifiedName[] BrowsePath { get; internal set;  }
        
        public uint AttributeId { get; internal set;  }
        
        public TypeInfo DataType { get; internal set;  }
        
        public byte AccessLevel { get; internal set;  }

        public object Instance { get; internal set;  }
  
        public Type FieldType { get; internal set;  }
        
        public NodeId NodeId { get; set;  }
        
        /// <summary>
        /// Written by ModelMapper.SetValue; while it holds a bad code, ModelMapper.GetValue returns
        /// that code instead of reading.
        /// </summary>
        public StatusCode StatusCode { get; set;  }

        /// <summary>
        /// A private data object.
        /// </summary>
        public object MappingData { get; set;  }
    }

    /// <summary>
    /// Marks a property for ModelMapper. An empty BrowseName or NamespaceUri falls back to the
    /// property name or the default namespace. AttributeId 0 means Value, and AccessLevel 0 means
    /// CurrentReadOrWrite.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UaInstanceDeclarationAttribute : System.Attribute
    {
        public string BrowseName { get; set; }

        public string NamespaceUri { get; set; }

        public uint AttributeId { get; set; }

        public bool IsValue
        {
            get 
            {
                // True only when the property is an attribute of its parent and targets Value.
                return IsAttribute && AttributeId == Attributes.Value;
            }

            set
            {
                IsAttribute  = true;
                AttributeId  = Attributes.Value;
            }
        }

        /// <summary>
        /// An attribute property adds no browse name of its own; it takes over the mapping at its
        /// parent's path or shares that path.
        /// </summary>
        public bool IsAttribute { get; set; }

        public byte AccessLevel { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UaPlaceholderDeclarationAttribute : Attribute
    {
        public string BrowseName { get; set; }

        public string NamespaceUri { get; set; }
    }
 
    /// <summary>
    /// Its presence on a class makes ModelMapper accept an instance and recurse into properties of
    /// that type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UaTypeDefinitionAttribute : Attribute
    {
        /// <summary>
        /// The node identifier for the type. 
        /// </summary>
        public object NodeId
        {
            get;
            set;
        }

        public string NamespaceUri
        {
            get;
            set;
        }
        
        public ExpandedNodeId ExpandedNodeId
        {
            get
            {
                // Returns null when NodeId is unset, and other types throw. For example, NodeId =
                // 5 in an attribute is boxed as int and fails, while 5u works.
                switch (this.NodeId)
                {
                    case byte[] value:
                    {
                        return new ExpandedNodeId(value, this.NamespaceUri);
                    }

                    case string value:
                    {
                        return new ExpandedNodeId(value, this.NamespaceUri);
                    }

                    case uint value:
                    {
                        return new ExpandedNodeId(value, this.NamespaceUri);
                    }
                    
                    case Guid value:
                    {
                        return new ExpandedNodeId(value, this.NamespaceUri);
                    }
                    
                    case Uuid value:
                    {
                        return new ExpandedNodeId((Guid)value, this.NamespaceUri);
                    }

                    case null: {
                        return null;
                    }

                    default:
                    {
                        throw new NotSupportedException(
                            $"The type {this.NodeId.GetType()} is not supported as node identifier.");
                    }
                }
            }
        }
    }
}
