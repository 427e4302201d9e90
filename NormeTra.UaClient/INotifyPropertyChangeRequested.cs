/*
 * Declares one event that announces a requested property change.
 */
#region Using Directives

using System;

#endregion

namespace NormeTra.UaClient
{
    public interface INotifyPropertyChangeRequested
    {
        event EventHandler<PropertyChangeRequestedEventArgs> PropertyChangeRequested;
    }
}
