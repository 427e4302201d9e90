/*
 * Keeps the application's certificate and trust list in step with a global discovery server by
 * polling it from the client side. The initial run connects, registers, signs a certificate when
 * needed, and reads the trust list when its update time changed. It then arms a timer, and each
 * tick repeats the connect, trust list check and signing, then re-arms itself. State shared across
 * runs includes the pending signing request id, the committed and pending trust list update times,
 * the last accepted trust list and the cached update frequency. A failure on either path swaps the
 * timer for one firing at the retry frequency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaGds;
using CertificateStoreSettings = NormeTra.UaBase.CertificateStoreSettings;

namespace NormeTra.UaClient
{
    /// <summary> 
    /// class implements client part of PUll-Model
    /// </summary>
    public class GdsPullManagement : GdsRegisterManagement
    {
        #region Constructor - Destructor
        /// <summary>
        /// Creates a new instance of <see cref="GdsPullManagement"/>   
        /// </summary>  
        public GdsPullManagement(ApplicationInstanceBase application) : base(application)
        {

        }
        #endregion

        #region Events
        /// <summary>
        /// Raises when a new certificate was received and already applied successfully.
        /// </summary>
        public event EventHandler<EventArgs> NewCertificate;

        /// <summary>
        /// Raises when failed to sign the certificate.
        /// </summary>
        public event EventHandler<ActionFailedEventArgs> SignCertificateFailed;

        /// <summary>
        /// Raises when the trust list has been updated.
        /// </summary>
        public event EventHandler<EventArgs> TrustListUpdated;
        #endregion

        #region Public Methods

        #region GdsPullManagement
        /// <summary>
        /// Lifetime in months requested for a signed certificate.
        /// </summary>
        public ushort LifetimeInMonthToRequest { get; set; } = 1;

        /// <summary>
        /// The id of the pending signing request.
        /// </summary>
        public NodeId LastRequestId { get; set; }

        /// <summary>
        /// The store path used for a temporarily created certificate.
        /// </summary>
        public string TemporaryStorePath
        {
            // Returns the explicitly set path when there is one. Otherwise the path is derived
            // from the current application certificate's store path, so a store path of
            // "certs/own" gives "certs/own/temporary". Setting null brings back the derived
            // default.
            get
            {
                if (m_temporaryStorePath != null)
                {
                    return m_temporaryStorePath;
                }
                return Application.ApplicationCertificate.StorePath + "/temporary";
            }
            set
            {
                m_temporaryStorePath = value;
            }
        }
        #endregion

        #region GdsClientManagement
        /// <inheritdoc/>
        [Obsolete("IntitialGdsInteractionDone is obsolete. Use InitialGdsInteractionDone instead.")]
        public event EventHandler<EventArgs> IntitialGdsInteractionDone 
        { 
            // Forwards subscriptions to InitialGdsInteractionDone, so handlers attached through
            // either name are raised together by RaiseInitialGdsInteractionDoneEvent.
            add { InitialGdsInteractionDone += value; }
            remove { InitialGdsInteractionDone -= value; } 
        }

        /// <inheritdoc/>
        public event EventHandler<EventArgs> InitialGdsInteractionDone;

        /// <inheritdoc/>
        [Obsolete("DoIntialGdsIntercation is obsolete. Use DoInitialGdsInteraction instead.")]
        protected override async void DoIntialGdsIntercation(object state)
        {
            // Runs the current routine on a thread-pool thread. Being async void, it hands the
            // caller no task to await. DoInitialGdsInteraction handles its own failures by arming
            // a retry timer.
            await Task.Run(() => DoInitialGdsInteraction(state)).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        protected async override void DoInitialGdsInteraction(object state)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement." + nameof(DoInitialGdsInteraction));
            }
            try
            {
                // The timer that fired this call is stopped and cleared first, so its period
                // cannot start an overlapping run. Because Timer is null from here on,
                // StartUpdateTimerIfRequiredAsync below creates the periodic timer, and only the
                // catch block can replace it with a retry timer.
                Timer.Dispose();
                Timer = null;

                // Order matters. Registration runs before the GDS calls that pass ApplicationId.
                // The signing step reconnects the session with any new certificate before the
                // trust list is read.
                await ConnectToGdsAsync().ConfigureAwait(false);

                await RegisterIfRequiredAsync().ConfigureAwait(false);

                await SignCertificateIfRequiredAsync().ConfigureAwait(false);

                await UpdateTrustListIfRequiredAsync().ConfigureAwait(false);

                // Only reached when every previous step succeeded. It creates the periodic check
                // timer because Timer was cleared above.
                await StartUpdateTimerIfRequiredAsync().ConfigureAwait(false);

                // The done event fires only on full success. A failed run raises nothing here and
                // tries again later.
                RaiseInitialGdsInteractionDoneEvent();
            }
            catch (Exception exception)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(exception, $"Error on {nameof(DoInitialGdsInteraction)}. Retry in {Settings.RetryFrequency / 1000} seconds.");
                }

                // Retries the whole sequence with both due time and period set to RetryFrequency.
                // The trace message treats this value as milliseconds and divides by 1000 to
                // report seconds, so 30000 means a retry every 30 seconds. Each retry disposes
                // this timer again at its start.
                Timer = new Timer(DoInitialGdsInteraction, null, Settings.RetryFrequency, Settings.RetryFrequency);
            }
            finally
            {
                // Runs on success and on failure alike, after the timer decision above has been
                // made.
                DisposeMembers();

                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement." + nameof(DoInitialGdsInteraction));
                }
            }
        }


        /// <inheritdoc/>
        protected override void OnApplicationIdUpdated()
        {
            // A pending request is finished later with FinishRequest, which also passes
            // ApplicationId. A new application id therefore drops the old request id, and the next
            // signing run starts a fresh request.
            LastRequestId = null;
        }
        #endregion

        #endregion

        #region Private Methods

        #region GdsPullManagement
        /// <summary>
        /// Null means the TemporaryStorePath getter derives the path from the application
        /// certificate's store path.
        /// </summary>
        private string m_temporaryStorePath;
        /// <summary>
        /// Set only when CreateCertificateRequest generated a new key pair. It is kept across runs
        /// until a signed certificate has been installed, so a request resumed by a later run is
        /// still paired with this key. It is then removed from its store.
        /// </summary>
        private ICertificate m_temporaryCertificate;

        /// <summary>
        /// Resolves the certificate group used for signing, in this order: the cached
        /// CertificateGroupId, the configured id, a browse by configured name under the Directory's
        /// CertificateGroups folder, and finally the default application group. Whatever is chosen
        /// is cached, so later calls return it without contacting the server. A name that matches
        /// nothing throws InvalidOperationException and caches nothing.
        /// </summary>
        private async Task<NodeId> GetConfiguredCertificateGroupIdAsync()
        {
            if (CertificateGroupId != null)
            {
                return CertificateGroupId;
            }

            if (Settings.CertificateGroupId != null)
            {
                // The configured id is resolved against the session's namespace table, so this
                // needs a connected Session.
                CertificateGroupId = Settings.CertificateGroupId.ToNodeId(Session.NamespaceUris);
                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceClientModuleInfo>.Info($"Using configured CertificateGroupId {CertificateGroupId}");
                }
                return CertificateGroupId;
            }

            // Only a non-empty configured name triggers the browse. An empty name falls through to
            // the default group.
            if (!string.IsNullOrEmpty(Settings.CertificateGroupName))
            {
                BrowseResult result = null;

                try
                {
                    // Asks only for objects reached forward through hierarchical references and
                    // their subtypes, with every result field included, because the browse name is
                    // needed for the match.
                    var browseTask = Session.BrowseAsync(
                        NormeTra.UaGds.ObjectIds.Directory_CertificateGroups.ToNodeId(Session.NamespaceUris),
                        new BrowseContext()
                        {
                            BrowseDirection = BrowseDirection.Forward,
                            IncludeSubtypes = true,
                            ReferenceTypeId = NormeTra.UaBase.ReferenceTypeIds.HierarchicalReferences,
                            ResultMask = (uint)(BrowseResultMask.All),
                            NodeClassMask = (uint)NodeClasses.Object
                        }
                        ).ConfigureAwait(false);
                    result = await browseTask;

                    foreach (ReferenceDescription reference in result.References)
                    {
                        // Compares only the Name part of the browse name, using ordinal string
                        // equality, and the first match wins. A reference without a browse name
                        // never matches.
                        if (reference.BrowseName?.Name == Settings.CertificateGroupName)
                        {
                            CertificateGroupId = (NodeId)reference.NodeId;
                            if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceClientModuleInfo>.Info($"Using CertificateGroup with name {Settings.CertificateGroupName} and id {CertificateGroupId}");
                            }
                            return CertificateGroupId;
                        }
                    }

                    // The server may split the result into pages. Each continuation point is
                    // followed with BrowseNext until a match is found or no further point is
                    // returned.
                    while (result.ContinuationPoint != null)
                    {
                        var nextBrowseTask = Session.BrowseNextAsync(
                            result.ContinuationPoint
                            ).ConfigureAwait(false);
                        result = await nextBrowseTask;

                        foreach (ReferenceDescription reference in result.References)
                        {
                            if (reference.BrowseName?.Name == Settings.CertificateGroupName)
                            {
                                CertificateGroupId = (NodeId)reference.NodeId;
                                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                                {
                                    TraceBase<TraceClientModuleInfo>.Info($"Using CertificateGroup with name {Settings.CertificateGroupName} and id {CertificateGroupId}");
                                }
                                return CertificateGroupId;
                            }
                        }
                    }

                    // Reached only after every page was scanned without a match.
                    throw new InvalidOperationException("CertificateGroup with configured name " + Settings.CertificateGroupName + " not found.");
                }
                finally
                {
                    // When a match returned early from a page that still had more results, the
                    // outstanding continuation point is released here. After a full scan the last
                    // point is null, so nothing is released.
                    if (result?.ContinuationPoint != null)
                    {
                        await Session.ReleaseBrowseContinuationPointAsync(result.ContinuationPoint).ConfigureAwait(false);
                    }
                }
            }

            // Fallback used when neither an id nor a name is configured.
            CertificateGroupId = NormeTra.UaGds.ObjectIds.Directory_CertificateGroups_DefaultApplicationGroup.ToNodeId(Session.NamespaceUris);
            return CertificateGroupId;
        }

        /// <summary>
        /// Obtains a signed application certificate from the GDS when one is needed and installs
        /// it. A request is started only when none is pending. A pending request id survives failed
        /// runs, so the next run goes straight to FinishRequest. Any exception raises
        /// SignCertificateFailed and is rethrown, so the caller schedules a retry.
        /// </summary>
        private async Task SignCertificateIfRequiredAsync()
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement.SignCertificateIfRequiredAsync");
            }

            try
            {
                var regeneratePrivateKey = false;
                // Resolved on every run, but after the first success the value comes from the
                // CertificateGroupId cache.
                var certificateGroupId = await GetConfiguredCertificateGroupIdAsync().ConfigureAwait(false);
                // Left null and passed as null to every GDS call below.
                NodeId certificateTypeId = null;

                // A self-signed certificate always gets a signing request, built with its existing
                // key, without asking the GDS. A CA-signed certificate is renewed only when
                // GetCertificateStatus reports that an update is needed, and then with a fresh key
                // pair. For example, a status of false returns with nothing changed, while true
                // sets regeneratePrivateKey.
                if (LastRequestId == null && !Application.ApplicationCertificate.IsSelfSigned)
                {
                    // Check whether the existing certificate needs to be updated
                    try
                    {
                        // A failing status call is logged and rethrown, so no request is built in
                        // that run.
                        if (!await Client.GetCertificateStatusAsync(ApplicationId, certificateGroupId, certificateTypeId).ConfigureAwait(false))
                        {
                            if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceClientModuleInfo>.Info("GdsPullManagement: Updating of certificate not required.");
                            }
                            return;
                        }
                        regeneratePrivateKey = true;
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(exception, "Calling GetCertificateStatus failed.");
                        }
                        throw;
                    }
                }

                if (LastRequestId == null)
                {
                    // Built from the current certificate's key, or from a newly created temporary
                    // certificate when regeneratePrivateKey is set.
                    var certificateRequest = CreateCertificateRequest(regeneratePrivateKey);

                    try
                    {
                        // The id returned by StartSigningRequest ends up in LastRequestId right
                        // away. FinishRequest below and in later runs uses that id.
                        certificateGroupId = await Client.StartSigningRequestAsync(ApplicationId, certificateGroupId, certificateTypeId, certificateRequest).ConfigureAwait(false);
                        LastRequestId = certificateGroupId;
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(exception, "Calling StartSigningRequest failed");
                        }
                        throw;
                    }

                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: StartSigningRequest called. RequestId {LastRequestId}");
                    }
                }
                else
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: StartSigningRequest was called already. RequestId {LastRequestId}");
                    }
                }

                FinishRequestResult signedCertificate = null;
                try
                {
                    // If this call throws, the exception propagates and LastRequestId is normally
                    // kept. The next run then calls FinishRequest again for the same request
                    // instead of starting a new one.
                    signedCertificate = await Client.FinishRequestAsync(ApplicationId, LastRequestId, -1).ConfigureAwait(false);
                }
                catch (StatusException ex)
                {
                    // Only BadInvalidArgument drops the request id, so the next run starts a new
                    // signing request. Every other status keeps it.
                    if (ex.StatusCode.CodeBits == StatusCodes.BadInvalidArgument)
                    {
                        LastRequestId = null;
                    }
                    throw;
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: FinishRequest returned for RequestId {LastRequestId}");
                }

                // Cleared as soon as FinishRequest has returned, before validation. A certificate
                // rejected below is therefore not fetched again, and the next run decides afresh
                // whether to request one.
                LastRequestId = null;

                var certificate = signedCertificate.Certificate;
                var issuerCertificate = signedCertificate.IssuerCertificates;

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "GdsPullManagement: Signed Certificate {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "    IssuerName: " + certificate.IssuerName);
                    TraceBase<TraceClientModuleInfo>.Data(block, "    Thumbprint: " + certificate.Thumbprint);
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // A rejected certificate ends the method normally. No store, configuration or
                // session is changed, and neither NewCertificate nor SignCertificateFailed is
                // raised.
                if (!ValidateSignedCertificate(certificate, issuerCertificate))
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning("Signed Certificate could not be validated.");
                    }
                    return;
                }

                using (ICertificateFactory factory = Application.SecurityProvider.CreateCertificateFactory())
                {
                    // The factory receives the same certificate whose key produced the request.
                    // That is the temporary one when a new key pair was generated, otherwise the
                    // current application certificate.
                    certificate = factory.UpdateCertificate(certificate, m_temporaryCertificate != null ? m_temporaryCertificate : Application.ApplicationCertificate);
                }
                using (ICertificateStore store = Application.SecurityProvider.CreateCertificateStore(Application.ApplicationSettings.ApplicationCertificate.StorePath, false, false))
                {
                    // Store signed Certificate
                    store.Remove(Application.ApplicationCertificate.Thumbprint);
                    // The old certificate was removed by its thumbprint just before this add. The
                    // new one is then looked up again by its thumbprint, so ChangeCertificate gets
                    // the instance as it is held by the store.
                    store.Add(certificate, true, true);
                    certificate = store.Find(certificate.Thumbprint, true);
                }

                // Switches the application from the old certificate object to the new one before
                // the configuration is saved.
                Application.ChangeCertificate(Application.ApplicationCertificate, certificate);

                // Save issuer certificates in the issuer certificate store
                using (ICertificateStore store = Application.SecurityProvider.CreateCertificateStore(Application.ApplicationSettings.IssuerCertificateStore.StorePath, false, false))
                {
                    // Each issuer returned by FinishRequest is added to the issuer store. Existing
                    // entries stay in place.
                    foreach (var issuer in issuerCertificate)
                    {
                        store.Add(issuer, true, false);
                    }
                }

                Application.SaveConfiguration(true);

                // Disconnect to connect again using the new certificate
                await Session.DisconnectAsync().ConfigureAwait(false);
                // Reconnects to the GDS discovery URL with the best available security, so later
                // calls use the new certificate. This includes the trust list read that follows in
                // the initial run.
                await Session.ConnectAsync(
                    Settings.GdsDiscoveryUrl,
                    SecuritySelection.BestAvailable).ConfigureAwait(false);

                // Raised only after the reconnect succeeded. If the reconnect throws, the new
                // certificate is already installed, but the catch below raises
                // SignCertificateFailed instead.
                RaiseNewCertificateEvent();

                // The temporary certificate is deleted from its own store path only at the end,
                // after the signed certificate has been stored and the session reconnected.
                if (m_temporaryCertificate != null)
                {
                    using (ICertificateStore store = SecurityUtils.CreateStore(Application.SecurityProvider, m_temporaryCertificate.StorePath, false, false))
                    {
                        store.Remove(m_temporaryCertificate.Thumbprint);
                    }
                    m_temporaryCertificate = null;
                }
            }
            catch (Exception exception)
            {
                // Subscribers are told about any exception thrown in this method, and the same
                // exception then continues to the caller, which arms its retry timer.
                RaiseSignCertificateFailedEvent(exception);
                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement.SignCertificateIfRequiredAsync");
                }
            }
        }

        /// <summary>
        /// Builds settings for the temporary certificate that holds a freshly generated key pair.
        /// Subject, common name, application URI and domain names are copied from the given
        /// certificate, and the certificate starts now with a 120-month lifetime. The installation
        /// key length is used only when it is a non-zero multiple of 1024 up to 4096, so 3072 is
        /// kept while 1536 or 8192 fall back to 2048.
        /// </summary>
        private CreateCertificateSettings GetDefaultCertificateSettings(ICertificate oldCerificate)
        {
            ushort keyLength = 2048;
            ushort hashSizeInBits = 256;

            InstallationSettings currentInstallationSettings = Application.ApplicationSettings.InstallationSettings;
            if (currentInstallationSettings != null)
            {
                if (currentInstallationSettings.CertificateKeyLength != 0
                    && currentInstallationSettings.CertificateKeyLength % 1024 == 0
                    && currentInstallationSettings.CertificateKeyLength <= 4096)
                {
                    keyLength = currentInstallationSettings.CertificateKeyLength;
                }
                if (!string.IsNullOrEmpty(currentInstallationSettings.CertificateHashAlgorithm))
                {
                    // Only the exact lowercase strings "sha1" (160 bits) and "sha256" (256 bits)
                    // are recognised. Any other value, such as "SHA256", keeps the 256-bit
                    // default.
                    switch (currentInstallationSettings.CertificateHashAlgorithm)
                    {
                        case "sha1":
                            hashSizeInBits = 160;
                            break;
                        case "sha256":
                            hashSizeInBits = 256;
                            break;
                    }
                }
            }

            // Domain names are copied into a new list, so the settings do not share the old
            // certificate's collection. A null collection stays null.
            return new CreateCertificateSettings()
            {
                CommonName = oldCerificate.CommonName,
                SubjectName = oldCerificate.SubjectName,
                ApplicationUri = oldCerificate.ApplicationUri,
                StartTime = DateTime.UtcNow,
                LifetimeInMonths = 120,
                HashSizeInBits = hashSizeInBits,
                KeySize = keyLength,
                DomainNames = oldCerificate.DomainNames != null ? new List<string>(oldCerificate.DomainNames) : null,
            };
        }

        /// <summary>
        /// Builds a certificate signing request for the application URI and the current
        /// certificate's subject and domain names. It asks for LifetimeInMonthToRequest months,
        /// which is 1 unless changed. With regeneratePrivateKey, a new certificate and key pair are
        /// created in TemporaryStorePath and remembered in m_temporaryCertificate. Otherwise the
        /// current application certificate's key is used.
        /// </summary>
        private byte[] CreateCertificateRequest(bool regeneratePrivateKey)
        {
            // Create CSR with new key-pair
            var certificateFactory = Application.SecurityProvider.CreateCertificateFactory();

            // DomainNames is copied with ToList, which throws ArgumentNullException when the
            // application certificate has no domain name collection.
            var settings = new CreateRequestSettings()
            {
                ApplicationUri = Application.ApplicationUri,
                DomainNames = Application.ApplicationCertificate.DomainNames.ToList(),
                SubjectName = Application.ApplicationCertificate.SubjectName,
                HashSizeInBits = GetHashSizeInBits(),
                LifetimeInMonths = LifetimeInMonthToRequest,
            };

            if (TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(block, "GdsPullManagement: CreateRequestSettings {");
                TraceBase<TraceClientModuleInfo>.Data(block, "    ApplicationUri = " + settings.ApplicationUri);
                TraceBase<TraceClientModuleInfo>.Data(block, "    DomainNames = " + string.Join(",", settings.DomainNames));
                TraceBase<TraceClientModuleInfo>.Data(block, "    SubjectName = " + settings.SubjectName);
                TraceBase<TraceClientModuleInfo>.Data(block, "    HashSizeInBits = " + settings.HashSizeInBits);
                TraceBase<TraceClientModuleInfo>.Data(block, "    LifetimeInMonths = " + settings.LifetimeInMonths);
                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
            }

            ICertificate certificateToUse;

            if (regeneratePrivateKey)
            {
                // Assigned to both variables, so SignCertificateIfRequiredAsync can later pair the
                // signed certificate with this key and then delete it.
                m_temporaryCertificate = certificateToUse = certificateFactory.CreateCertificate(TemporaryStorePath, GetDefaultCertificateSettings(Application.ApplicationCertificate));
            }
            else
            {
                certificateToUse = Application.ApplicationCertificate;
            }

            // The key is handed to the factory as a PFX export of the underlying X509 certificate.
            var certificatePair = new CertificateKeyPair()
            {
                Certificate = certificateToUse,
                PrivateKey = certificateToUse.InternalCertificate.Export(X509ContentType.Pfx)
            };
            return certificateFactory.CreateCertificateRequest(certificatePair, settings);
        }

        /// <summary>
        /// Uses the same mapping as GetDefaultCertificateSettings. "sha1" gives 160. "sha256", any
        /// other string, or a missing setting gives 256.
        /// </summary>
        private ushort GetHashSizeInBits()
        {
            ushort hashSizeInBits = 256;
            InstallationSettings currentInstallationSettings = Application.ApplicationSettings.InstallationSettings;
            if (currentInstallationSettings != null && !string.IsNullOrEmpty(currentInstallationSettings.CertificateHashAlgorithm))
            {
                switch (currentInstallationSettings.CertificateHashAlgorithm)
                {
                    case "sha1":
                        hashSizeInBits = 160;
                        break;
                    case "sha256":
                        hashSizeInBits = 256;
                        break;
                }
            }
            return hashSizeInBits;
        }

        /// <summary>
        /// Accepts the signed certificate only if the returned issuers form a closed chain and the
        /// certificate still names this application. The certificate's issuer must equal the
        /// subject of some returned issuer. Every returned issuer's own issuer must equal the
        /// subject of some returned issuer, so a self-signed root satisfies itself. An empty issuer
        /// array fails at once.
        /// </summary>
        private bool ValidateSignedCertificate(ICertificate signedCertificate, ICertificate[] issuers)
        {
            var valid = false;

            foreach (var issuer in issuers)
            {
                if (Utils.IsEqual(signedCertificate.Issuer.RawData, issuer.Subject.RawData))
                {
                    valid = true;
                }
            }

            if (valid)
            {
                // Example: with issuers [intermediate, root], the intermediate's issuer equals the
                // root's subject and the root's issuer equals its own subject, so this loop
                // passes. If the root were missing, the intermediate finds no match and the method
                // returns false.
                foreach (var issuer in issuers)
                {
                    valid = false;
                    foreach (var otherIssuer in issuers)
                    {
                        if (Utils.IsEqual(issuer.Issuer.RawData, otherIssuer.Subject.RawData))
                        {
                            valid = true;
                        }
                    }

                    if (!valid)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            // The signed certificate must carry the same subject name as the current certificate,
            // the application's URI, and an equal set of domain names. Any mismatch returns false.
            if (signedCertificate.SubjectName != Application.ApplicationCertificate.SubjectName)
            {
                return false;
            }

            if (signedCertificate.ApplicationUri != Application.ApplicationUri)
            {
                return false;
            }

            if (!Utils.IsEqual(signedCertificate.DomainNames, Application.ApplicationCertificate.DomainNames))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region GdsClientManagement
        /// <summary>
        /// Set by GetConfiguredCertificateGroupIdAsync and reused by every later signing run. The
        /// trust list path asks the GDS for groups through GetCertificateGroupIdAsync instead.
        /// </summary>
        private NodeId CertificateGroupId { get; set; }
        /// <summary>
        /// Reads the full trust list, all four parts, for the group and applies it. A failing
        /// GetTrustList is logged and rethrown, so nothing is applied.
        /// </summary>
        private async Task GetTrustListAndUpdateAsync(NodeId certificateGroupId)
        {
            TrustListDataType trustList;
            try
            {
                trustList = await Client.GetTrustListAsync(
                    ApplicationId,
                    certificateGroupId,
                    TrustListMasks.All).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeError)
                {
                    TraceBase<TraceClientModuleInfo>.Error(exception, "Calling GetTrustList failed");
                }
                throw;
            }
            UpdateTrustList(trustList);
        }

        /// <summary>
        /// Used by the initial run. The group comes from GetCertificateGroupIdAsync, and the list
        /// is fetched only when IsReadTrustListRequiredAsync says it is needed.
        /// </summary>
        private async Task UpdateTrustListIfRequiredAsync()
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement.UpdateTrustListIfRequiredAsync");
            }
            try
            {
                var certificateGroupId = await GetCertificateGroupIdAsync().ConfigureAwait(false);

                if (!await IsReadTrustListRequiredAsync(certificateGroupId).ConfigureAwait(false))
                {
                    return;
                }

                await GetTrustListAndUpdateAsync(certificateGroupId).ConfigureAwait(false);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement.UpdateTrustListIfRequiredAsync");
                }
            }
        }

        /// <summary>
        /// Node id of the trust list's LastUpdateTime variable, looked up once and then cached for
        /// every later check.
        /// </summary>
        private NodeId LastUpdateId { get; set; }
        /// <summary>
        /// Update time of the last trust list that was applied or found unchanged. Only
        /// UpdateTrustList writes it, copying it from m_pendingUpdateTime.
        /// </summary>
        private DateTime LastUpdateTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Time read from the server but not yet committed. It becomes LastUpdateTime only when
        /// UpdateTrustList applies or skips the list, so a rejected list is read again on the next
        /// check.
        /// </summary>
        private DateTime m_pendingUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Returns true when IgnoreLastUpdateTime is set, when the server value is not a scalar
        /// DateTime or equals DateTime.MinValue, or when it differs from LastUpdateTime. It returns
        /// false only when the value equals LastUpdateTime. Example: committed 10:00 and server
        /// 10:05 give pending 10:05 and true. After the list is applied, a second check reads 10:05
        /// and returns false.
        /// </summary>
        private async Task<bool> IsReadTrustListRequiredAsync(NodeId certificateGroupId)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement.ReadTrustListRequiredAsync");
            }
            try
            {
                // On this path the pending time is not refreshed, so UpdateTrustList commits
                // whatever pending value an earlier check left behind.
                if (Settings.IgnoreLastUpdateTime)
                {
                    return true;
                }

                if (LastUpdateId == null)
                {
                    NodeId trustListId;
                    try
                    {
                        trustListId = await Client.GetTrustListIdAsync(
                            ApplicationId,
                            certificateGroupId).ConfigureAwait(false);
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(exception, "Calling GetTrustList failed");
                        }
                        throw;
                    }

                    // The LastUpdateTime child of the trust list object is found by browse path
                    // once. The first target of the first result is cached in LastUpdateId.
                    var translateBrowsePathTask = Session.TranslateBrowsePathAsync(
                        trustListId,
                        new List<string>() { "LastUpdateTime" }
                        ).ConfigureAwait(false);
                    var results = await translateBrowsePathTask;

                    LastUpdateId = (NodeId)results[0].Targets[0].TargetId;
                }


                var readTask = Session.ReadAsync(
                    new List<ReadValueId>()
                    {
                        new ReadValueId()
                        {
                            NodeId = LastUpdateId,
                            AttributeId = Attributes.Value
                        }
                    }).ConfigureAwait(false);
                var dataValues = await readTask;

                DateTime lastUpdateTime = DateTime.MinValue;
                // Any other data type, or an array, leaves MinValue in place, which forces a read
                // below.
                if (dataValues[0].WrappedValue.DataType == BuiltInType.DateTime && !dataValues[0].WrappedValue.IsArray)
                {
                    lastUpdateTime = dataValues[0].WrappedValue.ToDateTime();
                }

                // MinValue means no usable time. The list is read, and the pending time is left
                // unchanged.
                if (lastUpdateTime == DateTime.MinValue)
                {
                    return true;
                }

                if (lastUpdateTime != LastUpdateTime)
                {
                    m_pendingUpdateTime = lastUpdateTime;
                    return true;
                }

                return false;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement.ReadTrustListRequiredAsync");
                }
            }
        }

        /// <summary>
        /// Returns the application's certificate group only when the GDS reports exactly one. With
        /// none, several, or a null list it returns NodeId.Null, which is then passed to the trust
        /// list calls.
        /// </summary>
        private async Task<NodeId> GetCertificateGroupIdAsync()
        {
            List<NodeId> certificateGroups;
            try
            {
                certificateGroups = await Client.GetCertificateGroupsAsync(
                    ApplicationId).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeError)
                {
                    TraceBase<TraceClientModuleInfo>.Error(exception, "Calling GetCertificateGroups failed");
                }
                throw;
            }

            return certificateGroups?.Count == 1 ? certificateGroups[0] : NodeId.Null;
        }

        /// <summary>
        /// Last trust list that was applied. An identical list received later is not applied again;
        /// only its update time is committed.
        /// </summary>
        private TrustListDataType LastTrustListFromGds { get; set; } = null;
        /// <summary>
        /// Applies a trust list from the GDS to the application's trusted and issuer stores. An
        /// identical list only commits the pending update time. Otherwise all four collections are
        /// parsed, and a bad entry throws. The whole set is then checked by VerfiyTrustList. If the
        /// check fails, no store changes and LastUpdateTime keeps its old value.
        /// </summary>
        private void UpdateTrustList(TrustListDataType trustList)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement.UpdateTrustList");
            }
            try
            {
                if (LastTrustListFromGds != null && LastTrustListFromGds.IsEqual(trustList))
                {
                    LastUpdateTime = m_pendingUpdateTime;
                    return;
                }

                var trustedCertificates = CertificatesFromByteStringCollection(trustList.TrustedCertificates, "trusted");
                var trustedCrls = CRLsFromByteStringCollection(trustList.TrustedCrls, "trusted");
                var issuerCertificates = CertificatesFromByteStringCollection(trustList.IssuerCertificates, "issuer");
                var issuerCrls = CRLsFromByteStringCollection(trustList.IssuerCrls, "issuer");

                if (!VerfiyTrustList(trustedCertificates, trustedCrls, issuerCertificates, issuerCrls))
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning("TrustList not correct. Ignoring it.");
                    }
                    return;
                }

                // Each part is touched only if its bit is set in SpecifiedLists. A certificate
                // part replaces the store's contents: every existing certificate is removed, then
                // the received ones are added, so a set bit with an empty list empties the store.
                // CRL parts are added to the CRLs already present.
                if ((trustList.SpecifiedLists & (uint)TrustListMasks.TrustedCertificates) != 0)
                {
                    var trustedStore = Application.TrustedStore;
                    // The store is copied to a list first, so removals do not alter the collection
                    // being enumerated.
                    var existingtrustedCertificates = trustedStore.ToList();
                    foreach (var existingCertificate in existingtrustedCertificates)
                    {
                        trustedStore.Remove(existingCertificate.Thumbprint);
                    }
                    foreach (var certificate in trustedCertificates)
                    {
                        trustedStore.Add(certificate, true, false);
                    }
                }

                if ((trustList.SpecifiedLists & (uint)TrustListMasks.TrustedCrls) != 0)
                {
                    Application.TrustedStore.AddCRLs(trustedCrls, true);
                }

                if ((trustList.SpecifiedLists & (uint)TrustListMasks.IssuerCertificates) != 0)
                {
                    var issuerStore = Application.IssuerStore;
                    var existingIssuerCertificates = issuerStore.ToList();
                    foreach (var existingCertificate in existingIssuerCertificates)
                    {
                        issuerStore.Remove(existingCertificate.Thumbprint);
                    }
                    foreach (var certificate in issuerCertificates)
                    {
                        issuerStore.Add(certificate, true, false);
                    }
                }

                if ((trustList.SpecifiedLists & (uint)TrustListMasks.IssuerCrls) != 0)
                {
                    Application.IssuerStore.AddCRLs(issuerCrls, true);
                }
                // The list and time are committed and the event raised only after every selected
                // store was updated. An exception midway leaves the previous list and time in
                // place.
                LastTrustListFromGds = trustList;
                LastUpdateTime = m_pendingUpdateTime;
                RaiseTrustListUpdatedEvent();
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement.UpdateTrustList");
                }
            }
        }

        /// <summary>
        /// Loads each raw entry as a certificate. Null input gives an empty list. The first entry
        /// that fails to load is logged with the store name and rethrown, which aborts the whole
        /// trust list update.
        /// </summary>
        private static IList<ICertificate> CertificatesFromByteStringCollection(ByteStringCollection rawDatas, string storeName)
        {
            var certificates = new List<ICertificate>();
            if (rawDatas != null)
            {
                foreach (byte[] rawData in rawDatas)
                {
                    try
                    {
                        ICertificate certificate = SecurityUtils.LoadCertificate(rawData, false);
                        certificates.Add(certificate);
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceClientModuleInfo>.Warning(exception, "Could not parse " + storeName + " certificate"); ;
                        }
                        throw;
                    }
                }
            }
            return certificates;
        }

        /// <summary>
        /// Works like the certificate variant but for CRLs. Both trusted and issuer CRLs are parsed
        /// through the application's trusted store.
        /// </summary>
        private IList<ICertificateRevocationList> CRLsFromByteStringCollection(ByteStringCollection rawDatas, string storeName)
        {
            var crls = new List<ICertificateRevocationList>();
            if (rawDatas != null)
            {
                foreach (byte[] rawData in rawDatas)
                {
                    try
                    {
                        var crl = Application.TrustedStore.ParseCRL(rawData);
                        crls.Add(crl);
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceClientModuleInfo>.Warning(exception, "Could not parse " + storeName + " X509 CRL");
                        }
                        throw;
                    }
                }
            }
            return crls;
        }

        /// <summary>
        /// Checks a received trust list before any store is touched. First, every trusted and
        /// issuer certificate must find its issuer's subject among the received certificates. Each
        /// miss is logged and makes the result false, but the scan goes on. Then each trusted
        /// certificate is validated against stores at "/trusted" and "/issuers" filled only with
        /// the received certificates and CRLs.
        /// </summary>
        private bool VerfiyTrustList(
            IList<ICertificate> trustedCertificates,
            IList<ICertificateRevocationList> trustedCrls,
            IList<ICertificate> issuerCertificates,
            IList<ICertificateRevocationList> issuerCrls)
        {
            var result = true;

            List<IList<ICertificate>> certificates = new List<IList<ICertificate>>();
            certificates.Add(trustedCertificates);
            certificates.Add(issuerCertificates);
            foreach (IList<ICertificate> certs in certificates)
            {
                foreach (var certificate in certs)
                {
                    // Example: a trusted leaf whose issuing CA appears in neither list is logged
                    // as missing its issuer. A self-signed CA that is itself listed finds its own
                    // subject and passes.
                    bool issuerInStore = false;
                    foreach (var cert in trustedCertificates)
                    {
                        if (Utils.IsEqual(cert.Subject.RawData, certificate.Issuer.RawData))
                        {
                            issuerInStore = true;
                            break;
                        }
                    }
                    foreach (var cert in issuerCertificates)
                    {
                        if (Utils.IsEqual(cert.Subject.RawData, certificate.Issuer.RawData))
                        {
                            issuerInStore = true;
                            break;
                        }
                    }

                    if (!issuerInStore)
                    {
                        result = false;
                        if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceClientModuleInfo>.Warning("Missing issuer for " + certificate.Thumbprint);
                        }
                    }
                }
            }

            try
            {
                using (DefaultCertificateValidator validator = new DefaultCertificateValidator(
                        Application.SecurityProvider,
                        new CertificateValidatorSettings()
                        {
                            TrustedStore = new DefaultCertificateStore(
                                Application.SecurityProvider,
                                new CertificateStoreSettings()
                                {
                                    StorePath = "/trusted"
                                }),
                            IssuersStore = new DefaultCertificateStore(
                                Application.SecurityProvider,
                                new CertificateStoreSettings()
                                {
                                    StorePath = "/issuers"
                                })
                        },
                        false))
                {
                    foreach (var certificate in trustedCertificates)
                    {
                        validator.Settings.TrustedStore.Add(certificate, true, false);
                    }
                    validator.Settings.TrustedStore.AddCRLs(trustedCrls, false);

                    foreach (var certificate in issuerCertificates)
                    {
                        validator.Settings.IssuersStore.Add(certificate, true, false);
                    }
                    validator.Settings.IssuersStore.AddCRLs(issuerCrls, false);

                    foreach (var certificate in trustedCertificates)
                    {
                        try
                        {
                            validator.Validate(certificate);
                        }
                        catch (StatusException exception)
                        {
                            // A validation error is tolerated only when it flattens to exactly one
                            // status, BadCertificateUseNotAllowed. Any other status, or several
                            // together, is rethrown and makes the result false.
                            if (!(exception.StatusCode.Flattened.Count == 1 && exception.StatusCode.Flattened[0].CodeBits == StatusCodes.BadCertificateUseNotAllowed))
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(exception, "Could not validate certificate"); ;
                }
                // Any failure while filling the validator stores or validating a certificate
                // rejects the whole list.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Arms the periodic check only when no timer exists, so a retry timer set by a failed run
        /// stays in place. The update frequency is fetched once and reused while it is non-zero.
        /// The timer fires at half of it, so 3600000 gives a check every 1800000 milliseconds.
        /// </summary>
        private async Task StartUpdateTimerIfRequiredAsync()
        {
            if (Timer == null)
            {
                if (m_updateFrequency == 0)
                {
                    var updateFrequency = await GetUpdateFrequencyAsync().ConfigureAwait(false);
                    m_updateFrequency = updateFrequency;
                }

                Timer = new Timer(OnCheckAndUpdate, null, m_updateFrequency / 2, m_updateFrequency / 2);
            }
        }

        /// <summary>
        /// Cached update frequency. Zero means it has not been fetched yet.
        /// </summary>
        private long m_updateFrequency;
        /// <summary>
        /// Periodic check that stops its own timer, reconnects, refreshes the trust list when its
        /// update time changed, and runs the signing step. A failure arms a retry timer at
        /// RetryFrequency. On success no timer exists, so the finally block starts a new periodic
        /// one. Here the trust list is checked before signing, the reverse of the initial run.
        /// </summary>
        private async void OnCheckAndUpdate(object state)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement.OnCheckAndUpdate");
            }
            // Disposed and cleared first, so the finally block below can tell whether the catch
            // armed a retry.
            Timer.Dispose();
            Timer = null;

            try
            {
                try
                {
                    await ConnectToGdsAsync().ConfigureAwait(false);

                    var certificateGroupId = await GetCertificateGroupIdAsync().ConfigureAwait(false);

                    if (await IsReadTrustListRequiredAsync(certificateGroupId).ConfigureAwait(false))
                    {
                        await GetTrustListAndUpdateAsync(certificateGroupId).ConfigureAwait(false);
                    }

                    await SignCertificateIfRequiredAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The exception itself is dropped here; only the retry timer reflects the
                    // failure.
                    Timer = new Timer(OnCheckAndUpdate, null, Settings.RetryFrequency, Settings.RetryFrequency);
                }
                finally
                {
                    DisposeMembers();

                    // Does nothing when the catch already set a retry timer. Otherwise it creates
                    // the periodic timer again.
                    await StartUpdateTimerIfRequiredAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement.OnCheckAndUpdate");
                }
            }
        }

        /// <summary>
        /// Picks the check interval. With IgnoreGdsDefinedUpdateFrequency set, it uses the
        /// configured default. Otherwise it reads the UpdateFrequency variable under the trust list
        /// object. A missing trust list id, no browse target, a bad read, a zero value, or any
        /// exception falls back to DefaultUpdateFrequency.
        /// </summary>
        private async Task<long> GetUpdateFrequencyAsync()
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> GdsPullManagement.GetUpdateFrequencyAsync");
            }
            try
            {
                if (Settings.IgnoreGdsDefinedUpdateFrequency)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: Ignoring UpdateFrequency defined by GDS. Using DefaultUpdateFrequency {Settings.DefaultUpdateFrequency}.");
                    }
                    return Settings.DefaultUpdateFrequency;
                }

                try
                {
                    var certificateGroupId = await GetCertificateGroupIdAsync().ConfigureAwait(false);
                    var trustListId = await Client.GetTrustListIdAsync(
                        ApplicationId,
                        certificateGroupId).ConfigureAwait(false);

                    if (trustListId == null)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: TrustListId not found in the addressspace. Using DefaultUpdateFrequency {Settings.DefaultUpdateFrequency}.");
                        }
                        return Settings.DefaultUpdateFrequency;
                    }

                    var translateBrowsePathTask = Session.TranslateBrowsePathAsync(
                        trustListId,
                        new List<string>() { "UpdateFrequency" }
                        ).ConfigureAwait(false);
                    var results = await translateBrowsePathTask;
                    // Guards the browse path result before indexing it. A null or empty result, a
                    // bad status, or no targets all lead to the default.
                    if (results == null || results.Count == 0 || results[0].StatusCode.IsBad() || results[0].Targets.Count == 0)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: UpdateFrequency not found in the addressspace. Using DefaultUpdateFrequency {Settings.DefaultUpdateFrequency}.");
                        }
                        return Settings.DefaultUpdateFrequency;
                    }

                    var readTask = Session.ReadAsync(
                        new List<ReadValueId>()
                    {
                        new ReadValueId()
                        {
                            NodeId = (NodeId)results[0].Targets[0].TargetId,
                            AttributeId = Attributes.Value
                        }
                    }).ConfigureAwait(false);
                    var readResults = await readTask;
                    if (readResults[0].StatusCode.IsBad())
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: UpdateFrequency could not be read {readResults[0].StatusCode}. Using DefaultUpdateFrequency {Settings.DefaultUpdateFrequency}.");
                        }
                        return Settings.DefaultUpdateFrequency;
                    }

                    // The value is read as a double and truncated toward zero, so 1500.9 becomes
                    // 1500. Any value between -1 and 1 becomes 0 and takes the default below.
                    var updateFrequency = (long)readResults[0].WrappedValue.ToDouble();
                    if (updateFrequency == 0)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: Found UpdateFrequency with value 0. Using DefaultUpdateFrequency {Settings.DefaultUpdateFrequency}.");
                        }
                        return Settings.DefaultUpdateFrequency;
                    }

                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info($"GdsPullManagement: Found UpdateFrequency {updateFrequency}.");
                    }

                    return updateFrequency;
                }
                catch (Exception)
                {
                    // Covers failures of GetCertificateGroups, GetTrustListId, the browse and the
                    // read. None of them keeps the caller from arming its timer.
                    return Settings.DefaultUpdateFrequency;
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= GdsPullManagement.GetUpdateFrequencyAsync");
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raises the <see cref="NewCertificate"/> event.
        /// </summary>
        private void RaiseNewCertificateEvent()
        {
            // The handler list is copied to a local before the null check, so an unsubscribe
            // between check and call cannot make it null. Handlers run synchronously on the
            // calling thread. Their exceptions are logged and not passed on.
            Action action = delegate ()
            {
                EventHandler<EventArgs> callback = NewCertificate;
                if (callback != null)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling " + nameof(NewCertificate));
                    }
                    try
                    {
                        callback(this, new EventArgs());
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(exception, "Unexpected error on " + nameof(NewCertificate));
                        }
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("Done " + nameof(NewCertificate));
                        }
                    }
                }
            };

            // The delegate is invoked immediately on the current thread.
            action();
        }

        /// <summary>
        /// Raises the <see cref="SignCertificateFailed"/> event.
        /// </summary>
        private void RaiseSignCertificateFailedEvent(
            Exception exception)
        {
            // Passes the failing exception to subscribers in ActionFailedEventArgs. A handler's
            // own exception is only logged, and SignCertificateIfRequiredAsync still rethrows the
            // original one.
            Action action = delegate ()
            {
                EventHandler<ActionFailedEventArgs> callback = SignCertificateFailed;
                if (callback != null)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling " + nameof(SignCertificateFailed));
                    }
                    try
                    {
                        callback(
                            this,
                        new ActionFailedEventArgs()
                        {
                            Exception = exception
                        });
                    }
                    catch (Exception localException)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(localException, "Unexpected error on " + nameof(SignCertificateFailed));
                        }
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("Done " + nameof(SignCertificateFailed));
                        }
                    }
                }
            };

            action();
        }

        /// <summary>
        /// Raises the <see cref="TrustListUpdated"/> event.
        /// </summary>
        private void RaiseTrustListUpdatedEvent()
        {
            // Raised only after every selected store was updated and the update time committed.
            Action action = delegate ()
            {
                EventHandler<EventArgs> callback = TrustListUpdated;
                if (callback != null)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling " + nameof(TrustListUpdated));
                    }
                    try
                    {
                        callback(this, new EventArgs());
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(exception, "Unexpected error on " + nameof(TrustListUpdated));
                        }
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("Done " + nameof(TrustListUpdated));
                        }
                    }
                }
            };

            action();
        }

        /// <summary>
        /// Raises the <see cref="InitialGdsInteractionDone"/> event.
        /// </summary>
        private void RaiseInitialGdsInteractionDoneEvent()
        {
            // Also reaches subscribers of the obsolete IntitialGdsInteractionDone event, which
            // forwards to this one. It is raised once per successful initial run.
            Action action = delegate ()
            {
                EventHandler<EventArgs> callback = InitialGdsInteractionDone;
                if (callback != null)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling " + nameof(InitialGdsInteractionDone));
                    }
                    try
                    {
                        callback(this, new EventArgs());
                    }
                    catch (Exception exception)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceClientModuleInfo>.Error(exception, "Unexpected error on " + nameof(InitialGdsInteractionDone));
                        }
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("Done " + nameof(InitialGdsInteractionDone));
                        }
                    }
                }
            };

            action();
        }
        #endregion
        #endregion
    }
}
