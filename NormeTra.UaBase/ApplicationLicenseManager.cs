/*
 * Holds one process-wide encrypted license and checks it on demand. AddProcessLicenses reads it
 * from an embedded XML resource, verifies its signature against its own product key, rejects it if
 * expired, and stores it. FindLicense and GetAvailableLicense verify the stored license again on
 * every call and return the decoded ApplicationLicense, or null. CheckProductUri uses FindLicense
 * to compare the licensed client and server product URIs with an application description. The Save
 * and Load methods are XML helpers over files and streams that leave the stored license untouched.
 * Every read and write of s_license happens under s_lock.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Manages application licenses.
    /// </summary>
    public static class ApplicationLicenseManager
    {
        #region Internal Methods

        /// <summary>
        /// Assigns a fresh random Guid to s_seed while holding s_lock, so the write cannot
        /// interleave with the other locked members.
        /// </summary>
        internal static void Initialize()
        {
            lock (s_lock)
            {
                s_seed = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Every signature check in this class goes through this one provider instance, created
        /// once in the field initializer.
        /// </summary>
        private static ISecurityProvider SecurityProvider => s_securityProvider;

        #endregion

        #region Public Methods
        /// <summary>
        /// Finds the first licence that matches the product key.
        /// </summary>
        /// <param name="productKey">The product key.</param>
        /// <returns>The license of the product. Null if not found.</returns>
        public static ApplicationLicense FindLicense(string productKey)
        {
            // use the default product key if product key not set
            if (productKey == null)
            {
                // A null key is replaced by this fixed literal, the same one CheckProductUri
                // passes, so a null call only succeeds when the stored license carries exactly
                // this ProductKey.
                productKey = "MIIFfjCCBGagAwIBAgIEAJH++TANBgkqhkiG9w0BAQsFADCBkTELMAkGA1UEBhMCREUxDzANBgNVBAgMBkJheWVybjESMBIUN7JDZvmHU7Mzw3HhFLImHMPhAcQKBFLSFViDlhivmNXbJBP8mC6cEDMbw62jC81uFQFKMFdHV1WPAkrJB3JbUYGbDpFwXgRKSESHIiRmB2IaYqT9LBHkgT22VhChEX2PsuBsLLEfaB0JsS5lxmsdRajTMtIlAyAhHANiTWJjYjnXLgCrMmWqNKRzEOGsXuKWqPMOOQvGA1DITnNAKMFpIgZTHoFIYPqEYfVikVIqvdUTFCTLV6EPAfdDO2Ckc0GpWRZtZALlHmRJAGLAXTdKuvnmnMIjLAX9oL5hXJYyn32uE70sDRZYWJfEV2IZGauDU9TlQQGuLkQkBhNIJIBSYtEwX0WvHmI3MCRpmV48BcTtRK7NdqMeYHTbvP5PdF3pqccvkzQxDY3DWLiLADj1EYITUICQP0LVRrKoihJFBrTQHLPawJX8wJ65noVVLCL0UK5Q7Fryq6IOBxJ7giGhKe1AI3pDiKUI7UKrKqTtrEm16+gpI2nLPI3fbzTGtNcKx/2hYBUwpC2mF4UjIxunIxZUjvX8UxlHQo78yevp+rypmBbDjV4a6DX15XXkE/Ln2FGRjl1Q7aDFDCbI9ztNhcv2DVg2qGctTvvducbEcmsI+UOi5bG/eTzFEMnASjM1Sz/9/HSLnCTUsmEWRKPkYvWMGCCCp6r94kclj/+Dr2zInMLvKmNF/c7zHqx71dibMyfqIGBrQa+ONlQR9bqtoiKjhfFVYjwECnCuiXSV6LpChDqKJdpi9gHySge65RpGy9FvLyBVNKCrriWtMEIV8aUNFsKSUXCBQo7ULKRSQJH/ToHTLENPCLPIWGXA+XMZDKLQYkEaV6KvJNJxxEQvWDdoePrwKI1yPtafMCLIkEHyfZO1oG9wSDRRTBJkh9CqXGmssiMaeQC4g8yuEcGMsVNkI7NXMqKhWnUIWV5LDzEWAZ+2/Xe4B1cSHGrLUukr1+WIweuimrDPI5SyItZCcHEPbdQPRL+0/Oc9K0nACEhEHmla7+WKxcyydLzoiSKzuLIlYkKOUxFDYXNXWxIUTX5cGCXUZLCDYMOFJJsosn5pFpGICqYCSUiFXMOecTqfDkEpeHHqZJ3ZT8JBBrzXCK8mHhnvEMFTmVAjfCN9eS8kKMdnQcxzZmCYSlZDSRxAYKIonCEmHCvyDQHXAGIGQLORBYStw39kiTC2WShuNP7fNuPvWZHmiB8BqWfnFefoWBI0pxTOep25NS5DM3IsIbHP/tPPYwQV0ABsStYSKAABHf7NPvMWJvpjJwHFTHbVTZWCBkGJPGYXPjEqSHEPTI8INDZiQNOiz5w5EqNfnIAsDXSqkCSrbUN5iC0kYpRjlM4hFWkicd02YRNgkZLEd6KbKZBqhTMTTRM1dBLnvwQNgU1bPsisUMY8rF2mLYIgv34xP37qGA6QDCuJYRe7GZEMPhUCH0HNABZ6RkXqGGUt6775iNY0OSBQN7UMUGJDduVhA33N0jGwhxYhKhjL6/9CKXQrxNJ4aEV/KtLg8b2+2MZ2GIIaNffCrS3bgkbf6z2X3O9u3B6GDwrRjrBGR5NOYuLZEKoIo549kq7uXHguCPDnLxAJ6L4FHRzrG8TRBakkh849ej9MidmlqwvhCw0ex1+bvoTssS98iFZgxTQNGCKKAkxq8MDx6TVtoNIkbGU/VHddLR4MbO/3e5L5ssqMDEql5INOKfwgQ2MTMSB973Gx58ojBjTDK1KSrCINdZaBa369tKMpaeLczdBDH2nThClCrdpEDdJoP3jSDuC+2LXdZU5J3Gkc";
            }
            // Only an empty string reaches this branch, because null was replaced above; it logs
            // and returns null rather than throwing.
            if (string.IsNullOrEmpty(productKey))
            {
                TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey is empty.");
                return null;
            }
            ApplicationLicense license = null;
            // The stored license is read, compared and verified while holding the lock, so a
            // concurrent ClearProcessLicenses or AddProcessLicenses cannot swap it partway
            // through.
            lock (s_lock)
            {
                // Built before the null check, so a key that is not valid Base64 throws from the
                // LicensedProduct constructor here instead of yielding null.
                LicensedProduct product = new LicensedProduct(productKey);
                if (s_license== null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense failed because AddProcessLicenses was not called.");
                    return null;
                }
                // Ordinary string equality is an exact ordinal match, so a key that differs only
                // by whitespace or line breaks counts as a mismatch and returns null.
                if (s_license.ProductKey != productKey)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey mismatch ({0} != {1}).", s_license.ProductKey, productKey);
                    return null;
                }
                //we check the license here again, because this license is the one that came from AddProcessLicenses
                //and null is returned if not verified.
                license = ValidateLicense(s_license);
                // ValidateLicense logs and returns null instead of throwing, so a stored license
                // that no longer verifies ends the lookup quietly before the direct call below.
                if (license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("Validate License against self failed: Id={0} Key={1}",
                        s_license.ProductId, s_license.ProductKey);
                    return null;
                }

                // Decodes the same EncryptedData again, this time with a product built from the
                // caller's key; the key equals s_license.ProductKey after the check above, so this
                // yields the license that was just verified. Unlike the first pass, a failure here
                // throws ApplicationLicenseException.
                license = product.ValidateLicence(SecurityProvider, s_license.EncryptedData);
            }
            return license;
        }

        /// <summary>
        /// Returns the first available application license.
        /// </summary>
        public static ApplicationLicense GetAvailableLicense()
        {
            ApplicationLicense license = null;
            lock (s_lock)
            {
                // Unlike FindLicense, no key is compared: whatever license is stored is verified
                // again, and null comes back when none is stored or verification fails.
                if (s_license != null)
                {
                    license =ValidateLicense(s_license);
                }
            }
            return license;
        }

        /// <summary>
        /// Turns both failure points, a product key that cannot be parsed and a signature that does
        /// not verify, into a logged error and a null result. An expired license is not rejected
        /// here, since ValidateLicence only warns about expiry, so callers can receive an expired
        /// license.
        /// </summary>
        static ApplicationLicense ValidateLicense(EncryptedLicense license)
        {
            LicensedProduct product = null;
            try
            {
                product = new LicensedProduct(license.ProductKey);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.",
                    license.ProductId);
                return null;
            }
            ApplicationLicense current = null;
            try
            {
                current = product.ValidateLicence(SecurityProvider, license.EncryptedData);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The application license for ProductId ({0}) does not appear to be valid. Ignoring.",
                    license.ProductId);
                return null;
            }
            return current;
        }

        /// <summary>
        /// Saves the licence to the specified path.
        /// </summary>
        public static void SaveLicence(string filePath, EncryptedLicense license)
        {
            // FileMode.Create truncates an existing file, and FileShare.None blocks other opens
            // while writing; the using block closes the file even if serialization throws.
            using (Stream ostrm = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SaveLicence(ostrm, license);
            }
        }

        /// <summary>
        /// Saves the licence to the specified stream.
        /// </summary>
        public static void SaveLicence(Stream ostrm, EncryptedLicense license)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));
                serializer.Serialize(ostrm, license);
            }
            catch (Exception)
            {
                // Any serializer or stream error is replaced by this exception, which carries no
                // product and no inner exception; only the message tells the caller that saving
                // failed.
                throw new ApplicationLicenseException((LicensedProduct)null, "Could not save license.");
            }
        }

        /// <summary>
        /// Loads the license from the specified file.
        /// </summary>
        public static EncryptedLicense LoadLicenses(string filePath)
        {
            // FileShare.ReadWrite lets other handles keep the file open for writing while it is
            // read. Errors from deserialization are not wrapped here.
            using (Stream istrm = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return LoadLicense(istrm);
            }
        }

        /// <summary>
        /// Loads the license from the specified stream.
        /// </summary>
        public static EncryptedLicense LoadLicense(Stream istrm)
        {
            // Unlike AddProcessLicenses, malformed XML is not wrapped; XmlSerializer reports it as
            // an InvalidOperationException.
            XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));
            return (EncryptedLicense)serializer.Deserialize(istrm);
        }

        /// <summary>
        /// Adds the process licenses.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="resourcePath">The resource path.</param>
        public static void AddProcessLicenses(Assembly assembly, string resourcePath)
        {
            // The entry trace is paired with the exit trace in the finally block, so both appear
            // whether the method returns or throws.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ApplicationLicenseManager.AddProcessLicenses");
            }

            // An empty path also throws ArgumentNullException, not ArgumentException.
            if (String.IsNullOrEmpty(resourcePath))
            {
                throw new ArgumentNullException("resourcePath");
            }

            // use the entry assembly if no assembly was given
            // since the license can be embedded in the main executable of the application
            if (assembly == null)
            {
                    // GetEntryAssembly can return null, for example when the process was not
                    // started from a managed executable; the fallback below handles that case.
                    assembly = Assembly.GetEntryAssembly();

            }

            try
            {
                // GetCallingAssembly gives the assembly whose code called AddProcessLicenses, so a
                // library can embed the license in itself.
                if (assembly == null)
                {
                    // fall back to the calling assembly.
                    assembly = Assembly.GetCallingAssembly();
                }

                // The exact manifest resource name is tried first; a null result means no resource
                // has that full name.
                Stream strm = assembly.GetManifestResourceStream(resourcePath);

                // look for a resource whose name ends with the resource path.
                if (strm == null)
                {
                    // Fallback: the first name, in GetManifestResourceNames order, that ends with
                    // the path, ignoring case. For example, the path "license.xml" matches
                    // "MyApp.Resources.License.xml". If several names match, the first one wins.
                    foreach (string name in assembly.GetManifestResourceNames())
                    {
                        if (name.EndsWith(resourcePath, StringComparison.OrdinalIgnoreCase))
                        {
                            strm = assembly.GetManifestResourceStream(name);
                            break;
                        }
                    }

                    // With no match, the method throws before anything is stored; the finally
                    // block still writes the exit trace.
                    if (strm == null)
                    {
                        string message = $"The application license was not found. Path='{resourcePath}' Assembly='{assembly.GetName().Name}'";
                        TraceBase<TraceStackModuleInfo>.Error(message);
                        throw new ApplicationLicenseException(message);
                    }
                }

                // Disposes the resource stream on every exit path, including the exceptions thrown
                // inside.
                using (strm)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));

                    EncryptedLicense license = null;

                    try
                    {
                        // Parse failures are wrapped with the original exception as the inner
                        // exception, and no product is attached because none exists yet.
                        license = (EncryptedLicense)serializer.Deserialize(strm);
                    }
                    catch (Exception e)
                    {
                        string message = "The application license file (embedded resource, Path='" + resourcePath + "') could not be parsed.";
                        TraceBase<TraceStackModuleInfo>.Error(e, message);
                        throw new ApplicationLicenseException((LicensedProduct)null, message, e);
                    }

                    LicensedProduct product = null;

                    try
                    {
                        // The product key travels inside the license itself, so verification below
                        // checks the signature against the key embedded in the same file.
                        product = new LicensedProduct(license.ProductKey);
                    }
                    catch (Exception e)
                    {
                        // The version in the message comes from the executing assembly, whereas
                        // the verification failure below takes it from the assembly that defines
                        // NodeId.
                        Version version = Assembly.GetExecutingAssembly().GetName().Version;
                        string message = "The ProductKey of the application license could not be parsed. ";
                        message += $"Please ensure you have a license file for NormeTra .NET SDK Version {version}";
                        TraceBase<TraceStackModuleInfo>.Error(e, message);
                        throw new ApplicationLicenseException((LicensedProduct)null, message, e);
                    }

                    ApplicationLicense current = null;

                    try
                    {
                        // Unlike FindLicense, a failed verification here is fatal: the exception
                        // is logged and rethrown with the product attached.
                        current = product.ValidateLicence(SecurityProvider, license.EncryptedData);
                    }
                    catch (Exception e)
                    {
                        Version version = typeof(NodeId).Assembly.GetName().Version;
                        string message = "The application license for ProductId (" + license.ProductId + ") is not valid. ";
                        message += $"Please ensure you have a license file for NormeTra .NET SDK Version {version}";
                        TraceBase<TraceStackModuleInfo>.Error(e, message);
                        throw new ApplicationLicenseException(product, message, e);
                    }

                    // check if the license has expired.
                    if (current.ExpiryDate > DateTime.MinValue)
                    {
                        // Throwing here happens before the assignment to s_license, so an expired
                        // license never replaces a license stored earlier.
                        if (current.ExpiryDate < DateTime.UtcNow)
                        {
                            // write to trace file.
                            string message = $"The application license for ProductId ({license.ProductId}) expired on {current.ExpiryDate:yyyy-MM-dd}.";
                            TraceBase<TraceStackModuleInfo>.Error(message);

                            throw new ApplicationLicenseException(product, message);
                        }
                        else
                        {
                            // A future expiry date is only logged at info level, and only when
                            // info tracing is enabled.
                            string message = $"The application license for ProductId ({license.ProductId}) expires on {current.ExpiryDate:yyyy-MM-dd}.";

                            // write to trace file.
                            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceStackModuleInfo>.Info(message);
                            }
                        }
                    }

                    //check if the license is a trial version
                    if (current.IsTrial)
                    {
                        // A trial license only produces this error log; it is still stored below,
                        // and nothing in this method enforces a time limit.
                        string message = $"The application license for ProductId ({license.ProductId}) is only a trial and will stop working after 1 hour.";
                        TraceBase<TraceStackModuleInfo>.Error(message);
                    }

                    // Reached only after parsing, key and signature verification, and the expiry
                    // check have all passed. The assignment replaces any earlier license, so the
                    // process holds at most one.
                    lock (s_lock)
                    {
                        s_license = license;
                    }
                }

            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ApplicationLicenseManager.AddProcessLicenses");
                }
            }
        }

        /// <summary>
        /// Clears licenses for the current process.
        /// </summary>
        public static void ClearProcessLicenses()
        {
            lock (s_lock)
            {
                // The info trace is written on every call, independent of the IncludeInfo flag
                // checked elsewhere in this class.
                TraceBase<TraceStackModuleInfo>.Info("ClearProcessLicenses called!!!");
                // After this, FindLicense and GetAvailableLicense return null until
                // AddProcessLicenses succeeds again.
                s_license= null;
            } 
        }

        /// <summary>
        /// Checks the Product URI against the Product URI in licenses.
        /// </summary>
        public static void CheckProductUri(ApplicationDescription application)
        {
            // A null description is ignored silently rather than rejected.
            if (application != null)
            {
                // find the client license and perform the appropriate checks.
                if (application.ApplicationType == ApplicationType.Client ||
                    application.ApplicationType == ApplicationType.ClientAndServer)
                {
                    // Passes the same literal that FindLicense substitutes for null. If no license
                    // is stored or the keys differ, the result is null and the URI check is
                    // skipped without an error.
                    ApplicationLicense license = FindLicense("MIIFfjCCBGagAwIBAgIEAJH++TANBgkqhkiG9w0BAQsFADCBkTELMAkGA1UEBhMCREUxDzANBgNVBAgMBkJheWVybjESMBIUN7JDZvmHU7Mzw3HhFLImHMPhAcQKBFLSFViDlhivmNXbJBP8mC6cEDMbw62jC81uFQFKMFdHV1WPAkrJB3JbUYGbDpFwXgRKSESHIiRmB2IaYqT9LBHkgT22VhChEX2PsuBsLLEfaB0JsS5lxmsdRajTMtIlAyAhHANiTWJjYjnXLgCrMmWqNKRzEOGsXuKWqPMOOQvGA1DITnNAKMFpIgZTHoFIYPqEYfVikVIqvdUTFCTLV6EPAfdDO2Ckc0GpWRZtZALlHmRJAGLAXTdKuvnmnMIjLAX9oL5hXJYyn32uE70sDRZYWJfEV2IZGauDU9TlQQGuLkQkBhNIJIBSYtEwX0WvHmI3MCRpmV48BcTtRK7NdqMeYHTbvP5PdF3pqccvkzQxDY3DWLiLADj1EYITUICQP0LVRrKoihJFBrTQHLPawJX8wJ65noVVLCL0UK5Q7Fryq6IOBxJ7giGhKe1AI3pDiKUI7UKrKqTtrEm16+gpI2nLPI3fbzTGtNcKx/2hYBUwpC2mF4UjIxunIxZUjvX8UxlHQo78yevp+rypmBbDjV4a6DX15XXkE/Ln2FGRjl1Q7aDFDCbI9ztNhcv2DVg2qGctTvvducbEcmsI+UOi5bG/eTzFEMnASjM1Sz/9/HSLnCTUsmEWRKPkYvWMGCCCp6r94kclj/+Dr2zInMLvKmNF/c7zHqx71dibMyfqIGBrQa+ONlQR9bqtoiKjhfFVYjwECnCuiXSV6LpChDqKJdpi9gHySge65RpGy9FvLyBVNKCrriWtMEIV8aUNFsKSUXCBQo7ULKRSQJH/ToHTLENPCLPIWGXA+XMZDKLQYkEaV6KvJNJxxEQvWDdoePrwKI1yPtafMCLIkEHyfZO1oG9wSDRRTBJkh9CqXGmssiMaeQC4g8yuEcGMsVNkI7NXMqKhWnUIWV5LDzEWAZ+2/Xe4B1cSHGrLUukr1+WIweuimrDPI5SyItZCcHEPbdQPRL+0/Oc9K0nACEhEHmla7+WKxcyydLzoiSKzuLIlYkKOUxFDYXNXWxIUTX5cGCXUZLCDYMOFJJsosn5pFpGICqYCSUiFXMOecTqfDkEpeHHqZJ3ZT8JBBrzXCK8mHhnvEMFTmVAjfCN9eS8kKMdnQcxzZmCYSlZDSRxAYKIonCEmHCvyDQHXAGIGQLORBYStw39kiTC2WShuNP7fNuPvWZHmiB8BqWfnFefoWBI0pxTOep25NS5DM3IsIbHP/tPPYwQV0ABsStYSKAABHf7NPvMWJvpjJwHFTHbVTZWCBkGJPGYXPjEqSHEPTI8INDZiQNOiz5w5EqNfnIAsDXSqkCSrbUN5iC0kYpRjlM4hFWkicd02YRNgkZLEd6KbKZBqhTMTTRM1dBLnvwQNgU1bPsisUMY8rF2mLYIgv34xP37qGA6QDCuJYRe7GZEMPhUCH0HNABZ6RkXqGGUt6775iNY0OSBQN7UMUGJDduVhA33N0jGwhxYhKhjL6/9CKXQrxNJ4aEV/KtLg8b2+2MZ2GIIaNffCrS3bgkbf6z2X3O9u3B6GDwrRjrBGR5NOYuLZEKoIo549kq7uXHguCPDnLxAJ6L4FHRzrG8TRBakkh849ej9MidmlqwvhCw0ex1+bvoTssS98iFZgxTQNGCKKAkxq8MDx6TVtoNIkbGU/VHddLR4MbO/3e5L5ssqMDEql5INOKfwgQ2MTMSB973Gx58ojBjTDK1KSrCINdZaBa369tKMpaeLczdBDH2nThClCrdpEDdJoP3jSDuC+2LXdZU5J3Gkc");

                    if (license != null)
                    {
                        // Only a non-empty licensed client URI is enforced, and it must equal
                        // application.ProductUri exactly, including case.
                        if (!String.IsNullOrEmpty(license.ProductUriClient)
                            && license.ProductUriClient != application.ProductUri)
                        {
                            throw new ApplicationLicenseException(
                                "Client Product URI does not match the license Product URI.");
                        }
                    }  
                }

                // find the server license and perform the appropriate checks.
                if (application.ApplicationType == ApplicationType.Server ||
                    application.ApplicationType == ApplicationType.ClientAndServer)
                {
                    // For ClientAndServer both blocks run, client first, so a client mismatch
                    // throws before the server URI is examined.
                    ApplicationLicense license = FindLicense("MIIFfjCCBGagAwIBAgIEAJH++TANBgkqhkiG9w0BAQsFADCBkTELMAkGA1UEBhMCREUxDzANBgNVBAgMBkJheWVybjESMBIUN7JDZvmHU7Mzw3HhFLImHMPhAcQKBFLSFViDlhivmNXbJBP8mC6cEDMbw62jC81uFQFKMFdHV1WPAkrJB3JbUYGbDpFwXgRKSESHIiRmB2IaYqT9LBHkgT22VhChEX2PsuBsLLEfaB0JsS5lxmsdRajTMtIlAyAhHANiTWJjYjnXLgCrMmWqNKRzEOGsXuKWqPMOOQvGA1DITnNAKMFpIgZTHoFIYPqEYfVikVIqvdUTFCTLV6EPAfdDO2Ckc0GpWRZtZALlHmRJAGLAXTdKuvnmnMIjLAX9oL5hXJYyn32uE70sDRZYWJfEV2IZGauDU9TlQQGuLkQkBhNIJIBSYtEwX0WvHmI3MCRpmV48BcTtRK7NdqMeYHTbvP5PdF3pqccvkzQxDY3DWLiLADj1EYITUICQP0LVRrKoihJFBrTQHLPawJX8wJ65noVVLCL0UK5Q7Fryq6IOBxJ7giGhKe1AI3pDiKUI7UKrKqTtrEm16+gpI2nLPI3fbzTGtNcKx/2hYBUwpC2mF4UjIxunIxZUjvX8UxlHQo78yevp+rypmBbDjV4a6DX15XXkE/Ln2FGRjl1Q7aDFDCbI9ztNhcv2DVg2qGctTvvducbEcmsI+UOi5bG/eTzFEMnASjM1Sz/9/HSLnCTUsmEWRKPkYvWMGCCCp6r94kclj/+Dr2zInMLvKmNF/c7zHqx71dibMyfqIGBrQa+ONlQR9bqtoiKjhfFVYjwECnCuiXSV6LpChDqKJdpi9gHySge65RpGy9FvLyBVNKCrriWtMEIV8aUNFsKSUXCBQo7ULKRSQJH/ToHTLENPCLPIWGXA+XMZDKLQYkEaV6KvJNJxxEQvWDdoePrwKI1yPtafMCLIkEHyfZO1oG9wSDRRTBJkh9CqXGmssiMaeQC4g8yuEcGMsVNkI7NXMqKhWnUIWV5LDzEWAZ+2/Xe4B1cSHGrLUukr1+WIweuimrDPI5SyItZCcHEPbdQPRL+0/Oc9K0nACEhEHmla7+WKxcyydLzoiSKzuLIlYkKOUxFDYXNXWxIUTX5cGCXUZLCDYMOFJJsosn5pFpGICqYCSUiFXMOecTqfDkEpeHHqZJ3ZT8JBBrzXCK8mHhnvEMFTmVAjfCN9eS8kKMdnQcxzZmCYSlZDSRxAYKIonCEmHCvyDQHXAGIGQLORBYStw39kiTC2WShuNP7fNuPvWZHmiB8BqWfnFefoWBI0pxTOep25NS5DM3IsIbHP/tPPYwQV0ABsStYSKAABHf7NPvMWJvpjJwHFTHbVTZWCBkGJPGYXPjEqSHEPTI8INDZiQNOiz5w5EqNfnIAsDXSqkCSrbUN5iC0kYpRjlM4hFWkicd02YRNgkZLEd6KbKZBqhTMTTRM1dBLnvwQNgU1bPsisUMY8rF2mLYIgv34xP37qGA6QDCuJYRe7GZEMPhUCH0HNABZ6RkXqGGUt6775iNY0OSBQN7UMUGJDduVhA33N0jGwhxYhKhjL6/9CKXQrxNJ4aEV/KtLg8b2+2MZ2GIIaNffCrS3bgkbf6z2X3O9u3B6GDwrRjrBGR5NOYuLZEKoIo549kq7uXHguCPDnLxAJ6L4FHRzrG8TRBakkh849ej9MidmlqwvhCw0ex1+bvoTssS98iFZgxTQNGCKKAkxq8MDx6TVtoNIkbGU/VHddLR4MbO/3e5L5ssqMDEql5INOKfwgQ2MTMSB973Gx58ojBjTDK1KSrCINdZaBa369tKMpaeLczdBDH2nThClCrdpEDdJoP3jSDuC+2LXdZU5J3Gkc");

                    if (license != null)
                    {
                        // An empty ProductUriServer in the license allows any server URI.
                        if (!String.IsNullOrEmpty(license.ProductUriServer)
                            && license.ProductUriServer != application.ProductUri)
                        {
                            throw new ApplicationLicenseException(
                                "Server Product URI does not match the license Product URI.");
                        }
                    }
                }
            }
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Written only by Initialize.
        /// </summary>
        private static Guid s_seed;
        /// <summary>
        /// The single stored license: null until AddProcessLicenses succeeds, and null again after
        /// ClearProcessLicenses.
        /// </summary>
        private static EncryptedLicense s_license;
        /// <summary>
        /// Created when the type initializes and shared by every verification; it is readonly, so
        /// it is never replaced.
        /// </summary>
        private static readonly ISecurityProvider s_securityProvider = new DefaultSecurityProvider();
        /// <summary>
        /// Used only as the monitor object for lock statements; every access to s_license and
        /// s_seed takes this lock.
        /// </summary>
        private static readonly object s_lock = new SecureLock();
        #endregion
    }
}
