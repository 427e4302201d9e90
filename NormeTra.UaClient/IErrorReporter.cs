/*
 * Declares a callback that reports a failed property write, naming its source, property and status
 * code.
 */
#region Using Directives

using System.Linq.Expressions;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    public interface IErrorReporter
    {
        void ReportWriteError(object source, string propertyName, StatusCode statusCode);
    }
}
