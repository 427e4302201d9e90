// The Global Discovery Server types the client uses (OPC UA Part 12), written from their callers
// (CertificateDirectoryClient, GdsPullManagement, GdsRegisterManagement).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaGds
{
    /// <summary>
    /// The ids of ApplicationRecordDataType in the GDS namespace (Part 12).
    /// </summary>
    internal static class ApplicationRecordIds
    {
        /// <summary>
        /// Ids in the GDS namespace are kept as ExpandedNodeId, tied to the namespace URI rather
        /// than to an index, so they stay valid whatever index a server gives that URI. TypeId,
        /// XmlEncodingId and BinaryEncodingId return these three.
        /// </summary>
        public static readonly ExpandedNodeId ApplicationRecordDataType = new ExpandedNodeId(1u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId ApplicationRecordDataType_Encoding_DefaultXml = new ExpandedNodeId(127u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId ApplicationRecordDataType_Encoding_DefaultBinary = new ExpandedNodeId(134u, GdsNamespace.Uri);
    }

    /// <summary>
    /// The record of an application registered with a GDS (Part 12, ApplicationRecordDataType).
    /// </summary>
    [DataContract(Namespace = GdsNamespace.Uri)]
    public class ApplicationRecordDataType : IEncodeable, ICloneable
    {
        /// <summary>
        /// Starts the three collections empty, so a new record can be filled in without null
        /// checks. Decode later replaces them with whatever the decoder returns.
        /// </summary>
        public ApplicationRecordDataType()
        {
            ApplicationNames = new LocalizedTextCollection();
            DiscoveryUrls = new StringCollection();
            ServerCapabilities = new StringCollection();
        }

        /// <summary>
        /// Order 1 to 7 fixes the data-contract member order. Encode and Decode write and read the
        /// same seven fields in that same order and with these names.
        /// </summary>
        [DataMember(Name = "ApplicationId", IsRequired = false, Order = 1)]
        public NodeId ApplicationId { get; set; }

        [DataMember(Name = "ApplicationUri", IsRequired = false, Order = 2)]
        public string ApplicationUri { get; set; }

        [DataMember(Name = "ApplicationType", IsRequired = false, Order = 3)]
        public ApplicationType ApplicationType { get; set; }

        [DataMember(Name = "ApplicationNames", IsRequired = false, Order = 4)]
        public LocalizedTextCollection ApplicationNames { get; set; }

        [DataMember(Name = "ProductUri", IsRequired = false, Order = 5)]
        public string ProductUri { get; set; }

        [DataMember(Name = "DiscoveryUrls", IsRequired = false, Order = 6)]
        public StringCollection DiscoveryUrls { get; set; }

        [DataMember(Name = "ServerCapabilities", IsRequired = false, Order = 7)]
        public StringCollection ServerCapabilities { get; set; }

        /// <summary>
        /// Virtual, so a subtype can report its own type and encoding ids while reusing Encode and
        /// Decode.
        /// </summary>
        public virtual ExpandedNodeId TypeId => ApplicationRecordIds.ApplicationRecordDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ApplicationRecordIds.ApplicationRecordDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ApplicationRecordIds.ApplicationRecordDataType_Encoding_DefaultXml;

        /// <summary>
        /// The GDS namespace is pushed before the fields and popped after them, so it applies only
        /// while this record is written. Decode reads the fields in exactly this order, so
        /// reordering one method without the other breaks the round trip.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(GdsNamespace.Uri);
            encoder.WriteNodeId("ApplicationId", ApplicationId);
            encoder.WriteString("ApplicationUri", ApplicationUri);
            encoder.WriteEnumerated("ApplicationType", ApplicationType);
            encoder.WriteLocalizedTextArray("ApplicationNames", ApplicationNames);
            encoder.WriteString("ProductUri", ProductUri);
            encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);
            encoder.WriteStringArray("ServerCapabilities", ServerCapabilities);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(GdsNamespace.Uri);
            ApplicationId = decoder.ReadNodeId("ApplicationId");
            ApplicationUri = decoder.ReadString("ApplicationUri");
            // ReadEnumerated is given the enum type and returns an object, which is cast back to
            // ApplicationType.
            ApplicationType = (ApplicationType)decoder.ReadEnumerated("ApplicationType", typeof(ApplicationType));
            ApplicationNames = decoder.ReadLocalizedTextArray("ApplicationNames");
            ProductUri = decoder.ReadString("ProductUri");
            DiscoveryUrls = decoder.ReadStringArray("DiscoveryUrls");
            ServerCapabilities = decoder.ReadStringArray("ServerCapabilities");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // The same instance is equal to itself without any field being compared.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null argument or one of another type fails this pattern match and returns false. A
            // subtype of ApplicationRecordDataType passes it and is compared on these fields
            // alone.
            if (!(encodeable is ApplicationRecordDataType value))
            {
                return false;
            }

            // Compares field by field with TypeUtils.IsEqual and stops at the first mismatch, so
            // two records are equal only if all seven fields match.
            return TypeUtils.IsEqual(ApplicationId, value.ApplicationId)
                && TypeUtils.IsEqual(ApplicationUri, value.ApplicationUri)
                && TypeUtils.IsEqual(ApplicationType, value.ApplicationType)
                && TypeUtils.IsEqual(ApplicationNames, value.ApplicationNames)
                && TypeUtils.IsEqual(ProductUri, value.ProductUri)
                && TypeUtils.IsEqual(DiscoveryUrls, value.DiscoveryUrls)
                && TypeUtils.IsEqual(ServerCapabilities, value.ServerCapabilities);
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies every field, including the two strings and the enum. Strings
            // are immutable and the enum is a value, so they need no further copy.
            var clone = (ApplicationRecordDataType)MemberwiseClone();
            // The four reference-typed members are replaced with TypeUtils.Clone results, so that
            // the clone does not hold the original's NodeId and collections.
            clone.ApplicationId = (NodeId)TypeUtils.Clone(ApplicationId);
            clone.ApplicationNames = (LocalizedTextCollection)TypeUtils.Clone(ApplicationNames);
            clone.DiscoveryUrls = (StringCollection)TypeUtils.Clone(DiscoveryUrls);
            clone.ServerCapabilities = (StringCollection)TypeUtils.Clone(ServerCapabilities);
            return clone;
        }
    }
}

namespace NormeTra.UaGds.ObjectIds
{
    // GdsPullManagement names the GDS objects NormeTra.UaGds.ObjectIds.<Node>.ToNodeId(namespaceUris). A class named
    // ObjectIds in NormeTra.UaGds would make the plain ObjectIds of the files that import both NormeTra.UaBase and
    // NormeTra.UaGds ambiguous, so each node is a class of this namespace that resolves its GDS id.

    /// <summary>
    /// The CertificateGroups folder of the GDS directory (Part 12).
    /// </summary>
    public static class Directory_CertificateGroups
    {
        /// <summary>
        /// Id 614 in the GDS namespace. ToNodeId turns it into a NodeId by looking up
        /// GdsNamespace.Uri in the given namespace URI list, which must be the list of the server
        /// being addressed.
        /// </summary>
        public static readonly ExpandedNodeId Id = new ExpandedNodeId(614u, GdsNamespace.Uri);

        public static NodeId ToNodeId(IList<string> namespaceUris) => ExpandedNodeId.ToNodeId(Id, namespaceUris);
    }

    /// <summary>
    /// The DefaultApplicationGroup certificate group of the GDS directory (Part 12).
    /// </summary>
    public static class Directory_CertificateGroups_DefaultApplicationGroup
    {
        /// <summary>
        /// Id 615 in the GDS namespace, resolved to a NodeId against the server's namespace URI
        /// list the same way as Directory_CertificateGroups.
        /// </summary>
        public static readonly ExpandedNodeId Id = new ExpandedNodeId(615u, GdsNamespace.Uri);

        public static NodeId ToNodeId(IList<string> namespaceUris) => ExpandedNodeId.ToNodeId(Id, namespaceUris);
    }
}
