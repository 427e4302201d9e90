// Browse names that carry their namespace URI (AbsoluteName) and immutable browse paths (QualifiedPath),
// written from their callers in NormeTra.UaClient (model descriptors, event queries, cache manager, model binder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace NormeTra.UaBase
{
    /// <summary>
    /// A browse name with the URI of its namespace (rather than an index into one server's namespace table).
    /// </summary>
    public class AbsoluteName
    {
        public AbsoluteName(string name, string namespaceUri)
        {
            Name = name;
            NamespaceUri = namespaceUri;
        }

        public string Name { get; }

        public string NamespaceUri { get; }

        public override string ToString()
        {
            // A null or empty URI prints the bare name.
            return string.IsNullOrEmpty(NamespaceUri) ? Name : NamespaceUri + ":" + Name;
        }

        /// <summary>
        /// The qualified name on a server: the namespace URI becomes its index in the server's table (0 when the URI is empty).
        /// </summary>
        public static QualifiedName ToQualifiedName(AbsoluteName name, IList<string> namespaceUris)
        {
            if (name == null)
            {
                // A null name maps to null, so a path containing null entries keeps its length.
                return null;
            }

            if (string.IsNullOrEmpty(name.NamespaceUri))
            {
                return new QualifiedName(name.Name);
            }

            // A null table is treated like a table without the URI, so the call throws.
            int index = namespaceUris != null ? namespaceUris.IndexOf(name.NamespaceUri) : -1;

            if (index < 0)
            {
                throw new StatusException(StatusCodes.BadNodeIdUnknown, "The namespace {0} of {1} is not in the server's namespace table.", name.NamespaceUri, name.Name);
            }

            // The URI's position in the table is the index: at position 2 the name becomes 2:Name.
            return new QualifiedName(name.Name, (ushort)index);
        }

        /// <summary>
        /// The qualified names of a browse path of absolute names.
        /// </summary>
        public static QualifiedName[] ToQualifiedNames(IEnumerable<AbsoluteName> browsePath, IList<string> namespaceUris)
        {
            // A null path gives null, unlike the string overload, which gives an empty array.
            return browsePath?.Select(name => ToQualifiedName(name, namespaceUris)).ToArray();
        }

        /// <summary>
        /// The qualified names of a browse path written as "index:Name/index:Name" (a plain name is in namespace 0).
        /// </summary>
        public static QualifiedName[] ToQualifiedNames(string browsePath)
        {
            if (string.IsNullOrEmpty(browsePath))
            {
                return new QualifiedName[0];
            }

            // Empty segments are dropped, so "1:A//2:B" gives two names and "/1:A/" gives one.
            return browsePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(QualifiedName.Parse).ToArray();
        }

        /// <summary>
        /// Writes a browse path as "index:Name/index:Name", the form ToQualifiedNames(string) reads.
        /// </summary>
        public static string ToString(QualifiedName[] browsePath)
        {
            // Namespace 0 is written without a prefix, which Parse reads back as 0. A null path
            // gives "", which reads back as an empty array.
            return browsePath == null ? string.Empty : string.Join("/", browsePath.Select(name => name.NamespaceIndex == 0 ? name.Name : name.NamespaceIndex + ":" + name.Name));
        }
    }

    /// <summary>
    /// An immutable browse path of qualified names; Append returns a longer path.
    /// </summary>
    public class QualifiedPath : IEnumerable<QualifiedName>
    {
        private readonly QualifiedName[] m_names;

        private QualifiedPath(QualifiedName[] names)
        {
            m_names = names;
        }

        /// <summary>
        /// The path with no element.
        /// </summary>
        public static QualifiedPath Empty { get; } = new QualifiedPath(new QualifiedName[0]);

        /// <summary>
        /// This path followed by one more name.
        /// </summary>
        public QualifiedPath Append(QualifiedName name)
        {
            // Copies into a new array so paths sharing a prefix never see each other's additions;
            // each Append costs the path's length.
            return new QualifiedPath(m_names.Append(name).ToArray());
        }

        public IEnumerator<QualifiedName> GetEnumerator()
        {
            return ((IEnumerable<QualifiedName>)m_names).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
