/*
 * Declares setting a named property from a DataValue for a given target type.
 */
#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    public interface IPropertySettable
    {
        void SetDataValue(string propertyName, DataValue value, System.Type targetType);
    }
}
