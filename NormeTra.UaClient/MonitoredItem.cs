/*
 * Client-side record of one monitored item. The requested settings (sampling interval, queue size,
 * discard policy and monitoring mode) are publicly settable. The server handle, the Current values
 * and the last errors are set only inside the assembly or by LoadAll. Save and Load handle the
 * node, the attribute and the requested settings. SaveAll and LoadAll add the server-side state
 * after those, so data must be read back by the load method that matches the save method that
 * wrote it, field for field in the same order.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient;

public class MonitoredItem
{
	public NodeId NodeId { get; internal set; }

	public uint AttributeId { get; protected set; }

	public Subscription Subscription { get; internal set; }

	public object UserData { get; set; }

	public uint ServerHandle { get; internal set; }

	public uint ClientHandle { get; internal set; }

	public double SamplingInterval { get; set; }

	public double CurrentSamplingInterval { get; internal set; }

	public uint QueueSize { get; set; }

	public uint CurrentQueueSize { get; internal set; }

	public bool DiscardOldest { get; set; }

	public bool CurrentDiscardOldest { get; internal set; }

	public MonitoringMode MonitoringMode { get; set; }

	public MonitoringMode CurrentMonitoringMode { get; internal set; }

	public StatusCode LastError { get; internal set; }

	public MonitoringFilterResult LastFilterError { get; internal set; }

	internal TimestampsToReturn TimestampsToReturn { get; set; }

	protected MonitoredItem()
	{
		SamplingInterval = -1.0;
		QueueSize = 1u;
		DiscardOldest = true;
		MonitoringMode = MonitoringMode.Reporting;
		TimestampsToReturn = TimestampsToReturn.Neither;
	}

	/// <summary>
	/// Copies the node, attribute, user data, client handle and requested settings. The server
	/// handle, Current values, errors, subscription and timestamps setting are not copied.
	/// </summary>
	protected MonitoredItem(MonitoredItem template)
	{
		NodeId = template.NodeId;
		AttributeId = template.AttributeId;
		UserData = template.UserData;
		ClientHandle = template.ClientHandle;
		SamplingInterval = template.SamplingInterval;
		QueueSize = template.QueueSize;
		DiscardOldest = template.DiscardOldest;
		MonitoringMode = template.MonitoringMode;
	}

	public virtual void Save(IEncoder encoder)
	{
		// Each block is written under the fixed namespace URI, pushed before it and popped after
		// it. Load and LoadAll push the same URI when reading.
		encoder.PushNamespace("http://opcfoundation.org/UA/");
		encoder.WriteNodeId("NodeId", NodeId);
		encoder.WriteUInt32("AttributeId", AttributeId);
		encoder.WriteDouble("SamplingInterval", SamplingInterval);
		encoder.WriteUInt32("QueueSize", QueueSize);
		encoder.WriteBoolean("DiscardOldest", DiscardOldest);
		// The mode is stored as its integer value and cast back in Load.
		encoder.WriteInt32("MonitoringMode", (int)MonitoringMode);
		encoder.PopNamespace();
	}

	public virtual void SaveAll(IEncoder encoder)
	{
		Save(encoder);
		encoder.PushNamespace("http://opcfoundation.org/UA/");
		encoder.WriteUInt32("ServerHandle", ServerHandle);
		encoder.WriteUInt32("ClientHandle", ClientHandle);
		encoder.WriteDouble("CurrentSamplingInterval", CurrentSamplingInterval);
		encoder.WriteUInt32("CurrentQueueSize", CurrentQueueSize);
		encoder.WriteBoolean("CurrentDiscardOldest", CurrentDiscardOldest);
		encoder.WriteInt32("CurrentMonitoringMode", (int)CurrentMonitoringMode);
		encoder.WriteStatusCode("LastError", LastError);
		encoder.PopNamespace();
	}

	public virtual void Load(IDecoder decoder)
	{
		decoder.PushNamespace("http://opcfoundation.org/UA/");
		NodeId = decoder.ReadNodeId("NodeId");
		AttributeId = decoder.ReadUInt32("AttributeId");
		SamplingInterval = decoder.ReadDouble("SamplingInterval");
		QueueSize = decoder.ReadUInt32("QueueSize");
		DiscardOldest = decoder.ReadBoolean("DiscardOldest");
		MonitoringMode = (MonitoringMode)decoder.ReadInt32("MonitoringMode");
		decoder.PopNamespace();
	}

	public virtual void LoadAll(IDecoder decoder)
	{
		Load(decoder);
		// The server-side fields follow the Load fields in exactly the order SaveAll writes them.
		decoder.PushNamespace("http://opcfoundation.org/UA/");
		ServerHandle = decoder.ReadUInt32("ServerHandle");
		ClientHandle = decoder.ReadUInt32("ClientHandle");
		CurrentSamplingInterval = decoder.ReadDouble("CurrentSamplingInterval");
		CurrentQueueSize = decoder.ReadUInt32("CurrentQueueSize");
		CurrentDiscardOldest = decoder.ReadBoolean("CurrentDiscardOldest");
		CurrentMonitoringMode = (MonitoringMode)decoder.ReadInt32("CurrentMonitoringMode");
		LastError = decoder.ReadStatusCode("LastError");
		decoder.PopNamespace();
	}
}
