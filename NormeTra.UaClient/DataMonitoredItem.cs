#pragma warning disable SYSLIB0021
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Stores the parameters used to create a data monitored item.
    /// </summary>
    public class DataMonitoredItem : MonitoredItem
    {
        #region Constructors
        /// <summary>
        /// Constructor to create a monitored item for the value of a node.
        /// </summary>
        public DataMonitoredItem(NodeId nodeId)
        {
            // Initialize runs first in every constructor but the template one, so the assignments
            // that follow override its defaults.
            Initialize();
            NodeId = nodeId;
            AttributeId = Attributes.Value;
        }

        /// <summary>
        /// Constructor to create a monitored item for an attribute of a node.
        /// </summary>
        public DataMonitoredItem(NodeId nodeId, uint attributeId)
        {
            Initialize();
            NodeId = nodeId;
            AttributeId = attributeId;
        }

        /// <summary>
        /// Constructor to create a monitored item for the value of a node with an index range and data encoding.
        /// </summary>
        public DataMonitoredItem(NodeId nodeId, string indexRange, QualifiedName dataEncoding)
        {
            // AttributeId is not set here, so it keeps the Value attribute assigned by Initialize.
            Initialize();
            NodeId = nodeId;
            IndexRange = indexRange;
            DataEncoding = dataEncoding;
        }

        /// <summary>
        /// Constructor to create a monitored item from a node to read.
        /// </summary>
        public DataMonitoredItem(ReadValueId nodeToRead)
        {
            // The argument is checked before Initialize, so a null argument throws before any
            // property is touched.
            if (nodeToRead == null)
            {
                throw new ArgumentNullException("nodeToRead");
            }

            Initialize();
            NodeId = nodeToRead.NodeId;
            AttributeId = nodeToRead.AttributeId;
            IndexRange = nodeToRead.IndexRange;
            DataEncoding = nodeToRead.DataEncoding;
        }

        /// <summary>
        /// Constructor to create a monitored item from a reference description.
        /// </summary>
        public DataMonitoredItem(ReferenceDescription reference)
        {
            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }

            Initialize();

            // The reference's node id is converted explicitly to a NodeId, since the monitored
            // item stores a NodeId.
            NodeId = (NodeId)reference.NodeId;

            // Only Variable and VariableType nodes get their Value attribute monitored; every
            // other node class falls back to monitoring its NodeId attribute.
            switch (reference.NodeClass)
            {
                case NodeClass.Variable:
                case NodeClass.VariableType: AttributeId = Attributes.Value; break;
                default: AttributeId = Attributes.NodeId; break;
            }
        }

        /// <summary>
        /// Constructs a monitored item from a template.
        /// </summary>
        public DataMonitoredItem(DataMonitoredItem template) : base(template)
        {
            // Only the configured settings are copied; LastValue and the Current* values keep
            // their defaults rather than the template's.
            IndexRange = template.IndexRange;
            DataEncoding = template.DataEncoding;
            QueueSize = template.QueueSize;
            DeadbandType = template.DeadbandType;
            Deadband = template.Deadband;
            DataChangeTrigger = template.DataChangeTrigger;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        private void Initialize()
        {
            NodeId = null;
            AttributeId = Attributes.Value;
            IndexRange = null;
            DataEncoding = null;
            // The defaults are no deadband filtering, a deadband of 0 and a trigger of
            // StatusValue.
            DeadbandType = NormeTra.UaBase.DeadbandType.None;
            Deadband = 0;
            DataChangeTrigger = NormeTra.UaBase.DataChangeTrigger.StatusValue;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The index range.
        /// </summary>
        public string IndexRange { get; private set; }

        /// <summary>
        /// Qualified name of the data encoding.
        /// </summary>
        public QualifiedName DataEncoding { get; private set; }

        /// <summary>
        /// The type of the defined deadband.
        /// </summary>
        public DeadbandType DeadbandType { get; set; }

        /// <summary>
        /// The current deadband type.
        /// </summary>
        public DeadbandType CurrentDeadbandType { get; internal set; }

        /// <summary>
        /// The deadband value.
        /// </summary>
        public double Deadband { get; set; }

        /// <summary>
        /// The current deadband value.
        /// </summary>
        public double CurrentDeadband { get; set; }

        /// <summary>
        /// Which property changes should cause a data change notification.
        /// </summary>
        public DataChangeTrigger DataChangeTrigger { get; set; }

        /// <summary>
        /// Which property change cause a data change notification in the current session.
        /// </summary>
        public DataChangeTrigger CurrentDataChangeTrigger { get; set; }

        /// <summary>
        /// The last value received from the server.
        /// </summary>
        public DataValue LastValue { get; internal set; }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Encodes the object.
        /// </summary>
        public override void Save(IEncoder encoder)
        {
            base.Save(encoder);

            // These fields are written under the OPC UA namespace; the push and pop must stay
            // paired so the base class fields and later fields are not affected.
            encoder.PushNamespace("http://opcfoundation.org/UA/");
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteQualifiedName("DataEncoding", DataEncoding);
            // Enums are written as Int32, and Load casts them back, so an integer outside the enum
            // is kept as an undefined member instead of failing.
            encoder.WriteInt32("DeadbandType", (int)DeadbandType);
            encoder.WriteDouble("Deadband", Deadband);
            encoder.WriteInt32("DataChangeTrigger", (int)DataChangeTrigger);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Encodes the object using all possible fields.
        /// </summary>
        public override void SaveAll(IEncoder encoder)
        {
            base.SaveAll(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/");
            // LastFilterError is encoded as an AggregateFilterResult, and LoadAll reads it with
            // the same type; both sides must change together.
            encoder.WriteEncodeable("LastFilterError", LastFilterError, typeof(AggregateFilterResult));
            // SaveAll writes the configured fields, then the Current* values and LastValue;
            // LoadAll reads them back in this exact order.
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteQualifiedName("DataEncoding", DataEncoding);
            encoder.WriteInt32("DeadbandType", (int)DeadbandType);
            encoder.WriteDouble("Deadband", Deadband);
            encoder.WriteInt32("DataChangeTrigger", (int)DataChangeTrigger);
            encoder.WriteInt32("CurrentDeadbandType", (int)CurrentDeadbandType);
            encoder.WriteDouble("CurrentDeadband", CurrentDeadband);
            encoder.WriteInt32("CurrentDataChangeTrigger", (int)CurrentDataChangeTrigger);
            encoder.WriteDataValue("LastValue", LastValue);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the specified data decoder.
        /// </summary>
        public override void Load(IDecoder decoder)
        {
            base.Load(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/");
            // Names and order here must match Save, which writes only the configured fields and
            // never the Current* values or LastValue.
            IndexRange = decoder.ReadString("IndexRange");
            DataEncoding = decoder.ReadQualifiedName("DataEncoding");
            DeadbandType = (DeadbandType)decoder.ReadInt32("DeadbandType");
            Deadband = decoder.ReadDouble("Deadband");
            DataChangeTrigger = (DataChangeTrigger)decoder.ReadInt32("DataChangeTrigger");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Loads the object using all possible fields.
        /// </summary>
        public override void LoadAll(IDecoder decoder)
        {
            base.LoadAll(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/");
            LastFilterError = (MonitoringFilterResult)decoder.ReadEncodeable("LastFilterError", typeof(AggregateFilterResult));
            IndexRange = decoder.ReadString("IndexRange");
            DataEncoding = decoder.ReadQualifiedName("DataEncoding");
            DeadbandType = (DeadbandType)decoder.ReadInt32("DeadbandType");
            Deadband = decoder.ReadDouble("Deadband");
            DataChangeTrigger = (DataChangeTrigger)decoder.ReadInt32("DataChangeTrigger");
            CurrentDeadbandType = (DeadbandType)decoder.ReadInt32("CurrentDeadbandType");
            CurrentDeadband = decoder.ReadDouble("CurrentDeadband");
            CurrentDataChangeTrigger = (DataChangeTrigger)decoder.ReadInt32("CurrentDataChangeTrigger");
            LastValue = decoder.ReadDataValue("LastValue");
            decoder.PopNamespace();
        }
        #endregion
    }
}
