/*
 * Sets up the base validator from an endpoint when one is given, using its trusted store, issuer
 * store and certificate, and otherwise from the application. The rejected store always comes from
 * the application. Check settings are null when settings is null, and validated certificates are
 * cached.
 */
#nullable enable 

using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    public class CertificateValidator : DefaultCertificateValidator
    {
        public CertificateValidator(ISecurityProvider securityProvider, ApplicationInstanceBase application, UaSchema.EndpointConfiguration? endpoint, CertificateCheckSettings? settings)
            : base(securityProvider, new CertificateValidatorSettings
            {
                    TrustedStore = endpoint != null ? endpoint.TrustedStore : application.TrustedStore,
                    IssuersStore = endpoint != null ? endpoint.IssuerStore : application.IssuerStore,
                    RejectedStore = application.RejectedStore,
                    ApplicationCertificate = endpoint != null ? endpoint.Certificate : application.ApplicationCertificate,
                    PerCertificateCheckSettings = settings?.PerCertificateSettings,
                    DefaultCheckSettings = settings?.Default,
                    CacheAfterValidation = true
            }, false)
        {
        }
    }
}
