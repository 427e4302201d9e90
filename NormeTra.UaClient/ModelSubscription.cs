/*
 * Plain mutable pair: a model handle and its monitored items.
 */
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

public class ModelSubscription
{
	public ModelHandle ModelHandle;

	public List<MonitoredItem> MonitoredItems;
}
