using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase;

/// <summary>
/// A container for any type of serialized object in the address space.
/// </summary>
[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
public class ExtensionObject : IFormattable, ICloneable
{
    #region Public Fields
    /// <summary>
    /// An instance of a null extension object.
    /// </summary>
    public static readonly ExtensionObject Empty = new();
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes the object with the empty body.
    /// </summary>
    public ExtensionObject()
    {
    }

    /// <summary>
    /// Initializes the object with a type identifier (no body).
    /// </summary>
    /// <remarks>
    /// The identifier specifies the type of object in the body.
    /// </remarks>
    public ExtensionObject(ExpandedNodeId typeId)
    {
        TypeId = typeId;
        Body = null;
        Encoding = ExtensionObjectEncoding.None;
    }

    /// <summary>
    /// Extracts the type identifier from the encodeable object.
    /// </summary>
    public ExtensionObject(IEncodeable encodeable)
    {
        // only specify the body if it is supplied.
        if (encodeable != null)
        {
            TypeId = encodeable.TypeId;
            Encoding = ExtensionObjectEncoding.EncodeableObject;
            Body = encodeable;
        }
        else
        {
            // A null encodeable gives the null type id and no body, which IsNull reports as null.
            TypeId = (ExpandedNodeId)NodeId.Null;
            Encoding = ExtensionObjectEncoding.None;
            Body = null;
        }
    }

    /// <summary>
    /// Initializes the object the a body.
    /// </summary>
    /// <remarks>
    /// The body can be an IEncodeable object, a byte array or a XmlElement.
    /// </remarks>
    public ExtensionObject(ExpandedNodeId typeId, object body)
    {
        TypeId = typeId;
        Body = body;

        if (body is IEncodeable)
        {
            Encoding = ExtensionObjectEncoding.EncodeableObject;
            return;
        }

        if (body is byte[])
        {
            Encoding = ExtensionObjectEncoding.Binary;
            return;
        }

        // The text is parsed as XML and replaced by its document element, so Body never keeps the
        // string. Malformed text makes Load throw, and no object is created.
        if (body is string text)
        {
            // load the text into an Xml document.
            var document = new XmlDocument();

            using (XmlReader reader = XmlReader.Create(new StringReader(text), Utils.DefaultXmlReaderSettings()))
            {
                document.Load(reader);
            }

            Body = document.DocumentElement;
            Encoding = ExtensionObjectEncoding.Xml;
            return;
        }

        if (body is XmlElement || body as XmlString != null)
        {
            Encoding = ExtensionObjectEncoding.Xml;
            return;
        }

        // Other body types are rejected, so after construction Encoding matches the runtime type
        // of Body.
        throw new ArgumentException("Body is not a type that can be added to an ExtensionObject.");
    }

    /// <summary>
    /// Gets the type id for the binary encoded object contained in the body.
    /// </summary>  
    public ExpandedNodeId TypeId { get; internal set; }

    /// <summary>
    /// Gets the encoding for the value stored in the body.
    /// </summary>
    public ExtensionObjectEncoding Encoding { get; internal set; }

    /// <summary>
    /// Gets the object stored as the extension. 
    /// </summary>
    public object Body { get; internal set; }
    #endregion

    #region ICloneable Members
    /// <summary>
    /// Clones the object.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
        // MemberwiseClone copies TypeId and Encoding and shares Body. The cases below replace the
        // body with a copy.
        var clone = (ExtensionObject)MemberwiseClone();

        if (Body != null)
        {
            // For an encoding with no case here, the clone shares the body with this instance.
            switch (Encoding)
            {
                case ExtensionObjectEncoding.Binary:
                    clone.Body = ((ByteString)(byte[])Body).Clone();
                    break;
                case ExtensionObjectEncoding.Xml:
                    // An XmlElement is copied deeply, children included. Any other Xml body is
                    // treated as an XmlString.
                    clone.Body = Body is XmlElement element ? (object)element.CloneNode(true) : ((XmlString)Body).Clone();
                    break;
                case ExtensionObjectEncoding.EncodeableObject:
                    clone.Body = ((IEncodeable)Body).Clone();
                    break;
            }
        }

        return clone;
    }

    #endregion

    #region Overridden Methods

    /// <summary> 
    /// Returns a text representing the extension.
    /// </summary>
    public override string ToString()
    {
        string text = ToString(null, null);
        return text;
    }

    /// <summary>
    /// Returns a Node text representing the identifier.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        // Only a null or empty format is accepted; any other format string throws FormatException.
        if (!string.IsNullOrEmpty(format))
        {
            throw new FormatException();
        }

        return Format();
    }
    #endregion

    #region Static Methods
    /// <summary>
    /// Serializes the object as an XML document.
    /// </summary>
    /// <remarks>
    /// The xml document is returned as character strings to simplify serialization in data structures.
    /// </remarks>
    public string Format()
    {
        var buffer = new StringBuilder();
        Format(buffer);

        return buffer.ToString();
    }

    /// <summary>
    /// Formats the extension object as a string using Xml.
    /// </summary>
    /// <remarks>
    /// The xml document is returned as character strings to simplify serialization in data structures.
    /// </remarks>
    public void Format(StringBuilder buffer)
    {
        buffer.Append(TypeUtils.Format(null, Body));
    }

    public static bool IsNull(ExtensionObject extension)
    {
        // An object that carries a type id but no body also counts as null.
        if (extension == null || extension.Body == null)
        {
            return true;
        }

        return false;
    }

    public static T GetObject<T>(ExtensionObject extension) where T : class
    {
        if (extension == null || extension.Body == null)
        {
            return null;
        }

        // A body of another type also gives null, so null does not tell an empty object from a
        // mismatched one.
        return extension.Body as T;
    }

    public static T[] GetArray<T>(IEnumerable<ExtensionObject> extensions) where T : class
    {
        // A null sequence gives an empty array. A null result below means at least one element was
        // null, had no body or was not a T.
        if (extensions == null)
        {
            return Array.Empty<T>();
        }

        var array = new List<T>();

        foreach (ExtensionObject extension in extensions)
        {
            T value = GetObject<T>(extension);

            // One missing element discards the whole result. For example, three extensions where
            // the second has no body give null, not a two-element array.
            if (value == null)
            {
                return null;
            }

            array.Add(value);
        }

        return array.ToArray();
    }
    #endregion
}

[CollectionDataContract(Name = "ListOfExtensionObject", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ExtensionObject")]
public class ExtensionObjectCollection : List<ExtensionObject>, ICloneable
{
    #region Public Methods
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ExtensionObjectCollection()
    {
    }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ExtensionObjectCollection(IEnumerable<ExtensionObject> values) : base(values)
    {
    }

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ExtensionObjectCollection(int capacity)
    : base(capacity)
    {
    }
    #endregion

    #region Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ExtensionObjectCollection(ExtensionObject[] values)
    {
        // Never returns null: a null array becomes an empty collection.
        if (values != null)
        {
            return new ExtensionObjectCollection(values);
        }

        return new ExtensionObjectCollection();
    }

    /// <summary>
    /// Converts the collection to an array.
    /// </summary>
    public static explicit operator ExtensionObject[](ExtensionObjectCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }

        // A null collection likewise becomes an empty array, never null.
        return Array.Empty<ExtensionObject>();
    }
    #endregion
    #region ICloneable Members
    /// <summary>
    /// Creates a deep copy of the list.
    /// </summary>
    public object Clone()
    {
        var clone = new ExtensionObjectCollection(Count);

        foreach (ExtensionObject value in this)
        {
            // Null entries stay null at the same position, so indices match the source list.
            if (value == null)
            {
                clone.Add(null);
                continue;
            }

            clone.Add((ExtensionObject)value.Clone());
        }

        return clone;
    }

    #endregion
}
