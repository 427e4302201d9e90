/*
 * Event data pairing a model handle with a list of monitored items. Both are set in the
 * constructor and are read-only from outside.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

public class ModelObjectChangedEventArgs : EventArgs
{
	public ModelHandle ModelHandle { get; private set; }

	public IList<MonitoredItem> MonitoredItems { get; private set; }

	public ModelObjectChangedEventArgs(ModelHandle handle, IList<MonitoredItem> monitoredItems)
	{
		ModelHandle = handle;
		MonitoredItems = monitoredItems;
	}
}
