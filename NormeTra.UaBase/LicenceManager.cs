/*
 * Looks up the license for a product key and clears it when it is not enabled for the requested
 * side (client or server) or when its side-specific product URI differs from the caller's. The
 * outcome is then mapped to Demo or Valid.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Encapsulates the static methods for access the license.
    /// </summary>
    public static class LicenceManager
    {
        /// <summary>
        /// Returns the license associated with the specified key.
        /// </summary>
        /// <param name="productKey">The product key.</param>
        /// <param name="serverEnabled">Whether the server side is used.</param>
        /// <param name="productUri">The product URI.</param>
        /// <param name="license">The license.</param>
        /// <returns>The activation status of the license.</returns>
        public static LicenseActivationStatus CheckLicense(string productKey, bool serverEnabled, string productUri, out ApplicationLicense license)
        {
            // The out parameter is assigned first, so it always holds the lookup result or a
            // cleared value; a null lookup skips every check and ends as Demo.
            license = ApplicationLicenseManager.FindLicense(productKey);

            if (license != null)
            {
                // serverEnabled false selects the client checks; true selects the server checks.
                if (!serverEnabled)
                {
                    if (!license.ClientSDK)
                    {
                        TraceBase<TraceStackModuleInfo>.Error("LICENSE NOT ENABLED for server side SDK");
                        license = null;
                    }
                    else
                    {
                        // A null or empty ProductUriClient leaves the license unbound to any
                        // product, so every productUri passes.
                        if (!string.IsNullOrEmpty(license.ProductUriClient))
                        {
                            // String inequality here is ordinal and case-sensitive, so "urn:App"
                            // and "urn:app" do not match.
                            if (productUri != license.ProductUriClient)
                            {
                                TraceBase<TraceStackModuleInfo>.Error("LICENSE NOT VALID for Client Product URI=" + productUri);
                                license = null;
                            }
                        }
                    }

                }
                else
                {
                    if (!license.ServerSDK)
                    {
                        TraceBase<TraceStackModuleInfo>.Error("LICENSE NOT ENABLED for server side SDK");
                        license = null;
                    }
                    else
                    {
                        // Same rule as the client branch, applied to ProductUriServer.
                        if (!string.IsNullOrEmpty(license.ProductUriServer))
                        {
                            if (productUri != license.ProductUriServer)
                            {
                                TraceBase<TraceStackModuleInfo>.Error("LICENSE NOT VALID for Server Product URI=" + productUri);
                                license = null;
                            }
                        }
                    }
                }
            }
            // Only a surviving, non-trial license whose ExpiryDate equals DateTime.MinValue
            // returns Valid. Any set expiry date gives Demo while license stays non-null.
            if (license == null || license.IsTrial || license.ExpiryDate != DateTime.MinValue)
            {
                return LicenseActivationStatus.Demo;
            }

            return LicenseActivationStatus.Valid;
        }
    }
}
