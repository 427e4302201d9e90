/*
 * Holds two named polling-interval values: -1 for no polling, 0 for default.
 */
namespace NormeTra.UaClient;

public static class CertificateRequestPollingIntervals
{
    public const int NoPolling = -1;
    public const int Default = 0;
}
