using System;

namespace NormeTra.UaBase;

/// <summary> 
/// Exception which passes StatusCode and HResult to an external component.
/// </summary>
internal class ErrorMessageStatusException : ExternalStatusException
{
    /// <summary>
    /// Passes only the status code; no message or inner exception.
    /// </summary>
    public ErrorMessageStatusException(StatusCode statusCode)
        : base(statusCode)
    {
    }
}
