/*
 * Registers the local OPC UA application with a Global Discovery Server and unregisters it on
 * stop. Start builds and validates an application record from the application's settings, then
 * schedules a one-shot timer callback. That callback opens a fresh Session and
 * CertificateDirectoryClient, looks the application up by ApplicationUri, and registers, updates
 * or adopts the existing record. Stop sets a flag that halts the registration retries and
 * schedules a separate unregistration callback. Every attempt tears its connection down again in a
 * finally block, and on failure the Timer is replaced by a periodic one that retries every
 * Settings.RetryFrequency milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaGds;
using SchemaApplicationType = global::NormeTra.UaBase.ApplicationType;
using GdsApplicationRecord = global::NormeTra.UaGds.ApplicationRecordDataType;
namespace NormeTra.UaClient
{
    /// <summary>
    /// Holds one connection at a time in Session and Client, both of which live only for the length
    /// of one timer callback. Settings being non-null marks the instance as started.
    /// </summary>
    public class GdsRegisterManagement : IGlobalDiscoveryService, IDisposable
    {
        #region Public Events
        /// <summary>
        /// Raised before every connection attempt, for both registration and unregistration, with
        /// the not yet connected Session so subscribers can adjust it.
        /// </summary>
        public event EventHandler<BeforeConnectEventArgs> BeforeConnect;
        /// <summary>
        /// Raised with the exception when Session.ConnectAsync fails; the exception is then
        /// rethrown and the attempt is retried by the timer.
        /// </summary>
        public event EventHandler<ActionFailedEventArgs> ConnectFailed;
        /// <summary>
        /// Raised only when ApplicationId changes, so a later successful pass that confirms the
        /// same id stays silent.
        /// </summary>
        public event EventHandler<ApplicationRegisteredEventArgs> ApplicationRegistered;
        /// <summary>
        /// Raised for any failure inside the find/register/update sequence, before the exception
        /// propagates to the retry logic.
        /// </summary>
        public event EventHandler<ActionFailedEventArgs> RegisterApplicationFailed;
        /// <summary>
        /// Raised after UnregisterApplicationAsync completes without throwing.
        /// </summary>
        public event EventHandler<EventArgs> ApplicationUnregistered;

        /// <summary>
        /// Written by Stop on the caller's thread and read on timer threads; volatile makes the
        /// write visible there. It is never reset, so once stopped the registration path stays off.
        /// </summary>
        private volatile bool m_stopped;
        #endregion

        #region Constructors, Destructor, Initialization
        /// <summary>
        /// Only stores the application; no timer or connection exists until Start is called.
        /// </summary>
        public GdsRegisterManagement(ApplicationInstanceBase application)
        {
            this.Application = application;
        }

        /// <summary>
        /// Stops any pending or periodic callback and closes the current connection. No
        /// unregistration is attempted here; that happens only through Stop.
        /// </summary>
        public void Dispose()
        {
            this.Timer?.Dispose();
            this.DisposeMembers();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the client first, then disconnects the session if it is not already
        /// disconnected, disposes it and clears the reference so the next attempt starts with a new
        /// Session.
        /// </summary>
        protected void DisposeMembers()
        {
            Client?.Dispose();
            if (this.Session != null)
            {
                if (this.Session.ConnectionStatus != ServerConnectionStatus.Disconnected)
                {
                    this.Session.Disconnect();
                }
                this.Session?.Dispose();
                this.Session = null;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Validation runs synchronously so that a bad application description surfaces to the
        /// caller as an exception; the network work happens later on the timer thread.
        /// </summary>
        public virtual void Start(GdsSettings settings)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> GdsRegisterManagement.Start(" + settings.GdsDiscoveryUrl + ")");
            }

            try
            {
                // Settings doubles as the running flag. Stop does not clear it, so calling Start
                // again on the same instance after Stop throws here.
                if (this.Settings != null)
                {
                    throw new Exception(MethodInfo.GetCurrentMethod().ReflectedType.Name + " already running");
                }

                // Assigned before GetApplicationDescription because GetDiscoveryUrls reads
                // Settings.ServerDiscoveryUrls.
                Settings = settings;

                GdsApplicationRecord applicationDescription = GetApplicationDescription();

                ValidateApplication(applicationDescription);

                // Due time 0 with period Infinite fires DoInitialGdsInteraction once, immediately,
                // on a thread-pool thread.
                Timer = new Timer(this.DoInitialGdsInteraction, null, 0, Timeout.Infinite);
            }
            catch (Exception)
            {
                // Clearing Settings undoes the running mark, so after a validation failure the
                // caller can fix the application and call Start again.
                Settings = null;
                throw;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= GdsRegisterManagement.Start");
                }
            }
        }

        public virtual void Stop()
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> GdsRegisterManagement.Stop");
            }

            // Set before the timer is disposed so that a registration callback already in flight
            // returns early or skips rescheduling its retry in its catch block.
            m_stopped = true;
            try
            {
                // Disposing the registration Timer and the connection first means the
                // unregistration below runs on its own fresh Session.
                Timer?.Dispose();
                DisposeMembers();

                // One-shot immediate call to DoUnregister, following the same timer pattern that
                // Start uses.
                Timer = new Timer(this.DoUnregister, null, 0, Timeout.Infinite);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= GdsRegisterManagement.Stop");
                }
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Kept only as a forwarding wrapper; it runs DoInitialGdsInteraction through Task.Run and
        /// awaits it.
        /// </summary>
        [Obsolete("DoIntialGdsIntercation is obsolete. Use DoInitialGdsInteraction instead.")]
        protected virtual async void DoIntialGdsIntercation(object state)
        {
            await Task.Run(() => DoInitialGdsInteraction(state)).ConfigureAwait(false);
        }

        /// <summary>
        /// Timer callback for registration. It disposes the timer that fired it, connects, and
        /// registers or updates. On any exception it installs a new periodic retry timer unless
        /// Stop has been called. The connection is closed in finally on both paths.
        /// </summary>
        protected virtual async void DoInitialGdsInteraction(object state)
        {
            // A retry tick that arrives after Stop sets m_stopped does nothing.
            if (m_stopped)
            {
                return;
            }

            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> GdsRegisterManagement.DoInitialGdsInteraction");
            }

            try
            {
                // The firing Timer is disposed on every entry, so each retry cycle owns exactly
                // the Timer it creates in the catch block.
                Timer.Dispose();

                await ConnectToGdsAsync().ConfigureAwait(false);

                await RegisterIfRequiredAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeWarning)
                {
                    // RetryFrequency is in milliseconds and is divided with integer division, e.g.
                    // 30000 logs "30 seconds" and 1500 logs "1 seconds".
                    TraceClientModuleInfo.Warning(ex, "Error on DoInitialGdsInteraction. Retry in " + (this.Settings.RetryFrequency / 1000) + " seconds.");
                }

                // Checked again here because Stop may have run while the connect or registration
                // was awaiting.
                if (!m_stopped)
                {
                    // Both due time and period are RetryFrequency; the next invocation disposes
                    // this Timer at its start, so in practice each tick starts one attempt.
                    Timer = new Timer(DoInitialGdsInteraction, null, Settings.RetryFrequency, Settings.RetryFrequency);
                }

                return;
            }
            finally
            {
                // Runs after both success and the early return in catch, so no Session stays open
                // between attempts.
                DisposeMembers();

                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= GdsRegisterManagement.DoInitialGdsInteraction");
                }
            }
        }

        /// <summary>
        /// Timer callback for unregistration. It connects, calls UnregisterApplicationAsync with
        /// the current ApplicationId and raises ApplicationUnregistered. Unlike the registration
        /// path, its retry does not consult m_stopped; it reschedules itself after every failure.
        /// </summary>
        private async void DoUnregister(object state)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> GdsRegisterManagement.DoUnregister");
            }

            try
            {
                this.Timer.Dispose();

                await ConnectToGdsAsync().ConfigureAwait(false);

                // Uses the ApplicationId stored by the last successful RegisterIfRequiredAsync
                // pass.
                await Client.UnregisterApplicationAsync(ApplicationId).ConfigureAwait(false);

                this.RaiseApplicationUnregisteredEvent();
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeWarning)
                {
                    TraceClientModuleInfo.Warning(ex, $"Error on DoUnregister. Retry in {(this.Settings.RetryFrequency / 1000)} seconds.");
                }

                // Same periodic retry pattern as registration: the next DoUnregister call disposes
                // this Timer first.
                Timer = new Timer(DoUnregister, null, Settings.RetryFrequency, Settings.RetryFrequency);

                return;
            }
            finally
            {
                // Each unregistration attempt also closes its own connection, successful or not.
                DisposeMembers();

                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= GdsRegisterManagement.DoUnregister");
                }
            }
        }

        /// <summary>
        /// Replaces Session with a new one and connects it to Settings.GdsDiscoveryUrl. Client is
        /// created only after the connection succeeds, so callers may use Client only when this
        /// returns without throwing.
        /// </summary>
        protected async Task ConnectToGdsAsync()
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> GdsRegisterManagement.ConnectToGdsAsync");
            }

            try
            {
                // Stored in the property before connecting so that DisposeMembers can still
                // disconnect and dispose it if ConnectAsync throws.
                Session = new Session(this.Application);

                // important! GDS can only be reached by DiscoveryUrl
                Session.UseDnsNameAndPortFromDiscoveryUrl = true;

                // An OperationTimeout of 0 leaves the Session's own default request timeout in
                // place; the value is applied only to sessions created after it is set.
                if (OperationTimeout != 0)
                {
                    this.Session.DefaultRequestSettings.OperationTimeout = OperationTimeout;
                }

                // Raised before ConnectAsync, so a subscriber's changes to the session take effect
                // for this connection.
                this.RaiseBeforeConnectEvent(Session);

                try
                {
                    // RetryInitialConnect.No makes a failed connect throw immediately; retrying is
                    // left to the timer logic in the callers.
                    await this.Session.ConnectAsync(Settings.GdsDiscoveryUrl, SecuritySelection.BestAvailable, null, RetryInitialConnect.No).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    this.RaiseConnectFailedEvent(ex);
                    throw;
                }

                // Wraps the connected Session; it is disposed in DisposeMembers before the Session
                // is disconnected.
                Client = new CertificateDirectoryClient(Session);

                if (TraceClientModuleInfo.IncludeInfo)
                {
                    TraceClientModuleInfo.Info($"GdsRegisterManagement: Connected to GDS (URL={Session.EndpointDescription.EndpointUrl}, ApplicationUri={Session.EndpointDescription.Server.ApplicationUri}), ProductUri={Session.EndpointDescription.Server.ProductUri}");
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= GdsRegisterManagement.ConnectToGdsAsync");
                }
            }
        }

        /// <summary>
        /// Picks the first non-null ProductUri in the order client settings, server settings, then
        /// the application's own ProductUri, which may itself be null and is rejected by
        /// ValidateApplication.
        /// </summary>
        private string GetProductUri()
        {
            if (Application.ApplicationSettings.ClientSettings?.ProductUri != null)
            {
                return Application.ApplicationSettings.ClientSettings.ProductUri;
            }
            if (Application.ApplicationSettings.ServerSettings?.ProductUri != null)
            {
                return Application.ApplicationSettings.ServerSettings.ProductUri;
            }

            return Application.ProductUri;
        }

        /// <summary>
        /// Turns each URL into its registration form: a host equal to "localhost" is replaced by
        /// this machine's DNS host name and any query string is dropped. For example, a URL with
        /// host localhost, port 4840 and query "?x=1" comes back with the local host name, port
        /// 4840 and no query. An empty input yields an empty collection.
        /// </summary>
        private static StringCollection FormatEndpointUrls(IList<String> endpointUrls)
        {
            StringCollection formattedEndpointUrls = new StringCollection();
            foreach (string endpointUrl in endpointUrls)
            {
                UriBuilder uriBuilder = new UriBuilder(endpointUrl);

                // convert localhost to the local host name.
                if (SecurityUtils.AreDomainsEqual(uriBuilder.Host, "localhost"))
                {
                    // A GDS on another machine could not reach an address given as localhost, so
                    // the real host name is registered instead.
                    uriBuilder.Host = Dns.GetHostName();
                }

                uriBuilder.Query = null;
                formattedEndpointUrls.Add(uriBuilder.ToString());
            }
            return formattedEndpointUrls;
        }

        /// <summary>
        /// Explicit Settings.ServerDiscoveryUrls win for any application type. Otherwise clients
        /// register no discovery URLs, and servers fall back to their base addresses, or to null
        /// when there are none.
        /// </summary>
        private StringCollection GetDiscoveryUrls()
        {
            if (Settings.ServerDiscoveryUrls != null)
            {
                return FormatEndpointUrls(Settings.ServerDiscoveryUrls);
            }

            if (Application.ApplicationType == SchemaApplicationType.Client)
            {
                return null;
            }

            if (Application.ApplicationSettings.BaseAddresses == null || Application.ApplicationSettings.BaseAddresses.Count == 0)
            {
                return null;
            }

            return FormatEndpointUrls(Application.ApplicationSettings.BaseAddresses);
        }

        /// <summary>
        /// Clients report no capabilities. Servers report their configured list, which is null when
        /// there are no server settings.
        /// </summary>
        private StringCollection GetServerCapabilities()
        {
            if (Application.ApplicationType == SchemaApplicationType.Client)
            {
                return null;
            }
            return (StringCollection)Application.ApplicationSettings.ServerSettings?.Capabilities;
        }

        /// <summary>
        /// Order-sensitive element-wise equality. ReferenceEquals covers two nulls as well as the
        /// same instance, and a single null counts as different.
        /// </summary>
        private static bool CompareLocalizedTextCollection(LocalizedTextCollection left, LocalizedTextCollection right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (left == null || right == null)
            {
                return false;
            }

            if (left.Count != right.Count)
            {
                return false;
            }

            int ii = 0;
            // ii walks right in step with the foreach over left; the earlier Count check keeps
            // right[ii] in range.
            foreach (LocalizedText element in left)
            {
                if (!element.Equals(right[ii]))
                {
                    return false;
                }
                ii++;
            }
            return true;
        }

        /// <summary>
        /// Same rules as CompareLocalizedTextCollection for strings: order matters, and the string
        /// != operator compares by value, ordinally and case-sensitively.
        /// </summary>
        private static bool CompareStringCollection(StringCollection left, StringCollection right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }

            if (left == null || right == null)
            {
                return false;
            }

            if (left.Count != right.Count)
            {
                return false;
            }

            for (int ii = 0; ii < left.Count; ii++)
            {
                if (left[ii] != right[ii])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilt on every call from the current application and settings, so each registration
        /// attempt sends current values. ApplicationNames always holds exactly the one
        /// ApplicationName.
        /// </summary>
        private GdsApplicationRecord GetApplicationDescription()
        {
            GdsApplicationRecord applicationDescription
            = new GdsApplicationRecord()
            {
                ApplicationUri = Application.ApplicationUri,
                ApplicationType = Application.ApplicationType,
                ApplicationNames = new LocalizedTextCollection()
                            {
                                Application.ApplicationName
                            },
                ProductUri = GetProductUri(),
                DiscoveryUrls = GetDiscoveryUrls(),
                ServerCapabilities = GetServerCapabilities()
            };

            return applicationDescription;
        }

        /// <summary>
        /// Throws ArgumentException for a null or empty ApplicationUri, ProductUri, application
        /// name or discovery URL. A null DiscoveryUrls collection is accepted, which matches what
        /// GetDiscoveryUrls returns for clients.
        /// </summary>
        private void ValidateApplication(GdsApplicationRecord application)
        {
            if (string.IsNullOrEmpty(application.ApplicationUri))
            {
                throw new ArgumentException("ApplicationUri of Application is null.");
            }
            if (string.IsNullOrEmpty(application.ProductUri))
            {
                throw new ArgumentException("ProductUri of Application is null.");
            }
            // Count is checked before the loop so that an empty collection is rejected rather than
            // passing the loop unchecked.
            if (application.ApplicationNames == null || application.ApplicationNames.Count == 0)
            {
                throw new ArgumentException("No ApplicationName set in Application.");
            }

            foreach (LocalizedText applicationName in application.ApplicationNames)
            {
                if (LocalizedText.IsNullOrEmpty(applicationName))
                {
                    throw new ArgumentException("ApplicationName of Application is null.");
                }
            }

            if (application.DiscoveryUrls != null)
            {
                foreach (string discoveryUrl in application.DiscoveryUrls)
                {
                    if (string.IsNullOrEmpty(discoveryUrl))
                    {
                        throw new ArgumentException("DiscoveryUrl in Application is null.");
                    }
                }
            }
        }

        /// <summary>
        /// Looks the application up on the GDS by ApplicationUri and acts on the number of matches:
        /// none registers it, one compares and updates it if needed, more than one aborts.
        /// ApplicationId and the ApplicationRegistered event change only when the resulting id
        /// differs from the stored one.
        /// </summary>
        protected async Task RegisterIfRequiredAsync()
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> GdsRegisterManagement.RegisterIfRequiredAsync");
            }

            try
            {
                // The description is built again here rather than reused from Start, and it is not
                // revalidated on this path.
                GdsApplicationRecord applicationDescription = GetApplicationDescription();

                // The full record is traced only while no id is known yet, i.e. before the first
                // successful pass of this instance.
                if (ApplicationId == null)
                {
                    if (TraceClientModuleInfo.IncludeData)
                    {
                        TraceBlock traceBlock = TraceClientModuleInfo.StartDataBlock();
                        TraceClientModuleInfo.Data(traceBlock, "GdsRegisterManagement: Registering with ApplicationRecordDataType {");
                        TraceClientModuleInfo.Data(traceBlock, "    ApplicationUri = " + applicationDescription.ApplicationUri);
                        TraceClientModuleInfo.Data(traceBlock, "    ApplicationType = " + applicationDescription.ApplicationType);
                        // Index 0 exists because GetApplicationDescription always adds exactly one
                        // name.
                        TraceClientModuleInfo.Data(traceBlock, "    ApplicationNames = " + applicationDescription.ApplicationNames[0]);
                        TraceClientModuleInfo.Data(traceBlock, "    ProductUri = " + applicationDescription.ProductUri);
                        TraceClientModuleInfo.Data(traceBlock, "    DiscoveryUrls = " + string.Join(",", applicationDescription.DiscoveryUrls ?? new StringCollection()));
                        TraceClientModuleInfo.Data(traceBlock, "    ServerCapabilities = " + string.Join(",", applicationDescription.ServerCapabilities ?? new StringCollection()));
                        TraceClientModuleInfo.Data(traceBlock, "}");
                        TraceClientModuleInfo.EndDataBlock(traceBlock);
                    }
                }

                try
                {
                    // Get application from server; start with find application on ApplicationUri as there might already be registration for this application
                    GdsApplicationRecord[] applications;
                    try
                    {
                        // Searching by ApplicationUri first avoids creating a second record when a
                        // registration from an earlier run already exists on the server.
                        applications = await Client.FindApplicationsAsync(applicationDescription.ApplicationUri).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (TraceClientModuleInfo.IncludeError)
                        {
                            TraceClientModuleInfo.Error(ex, "Calling FindApplications failed");
                        }
                        throw;
                    }

                    // Zero matches: register the description and take the NodeId the server
                    // returns as the new ApplicationId.
                    if (applications.Length == 0)
                    {
                        try
                        {
                            NodeId applicationId = await Client.RegisterApplicationAsync(applicationDescription).ConfigureAwait(false);
                            if (applicationId != ApplicationId)
                            {
                                if (TraceClientModuleInfo.IncludeInfo)
                                {
                                    TraceClientModuleInfo.Info($"GdsRegisterManagement: Registered at GDS with ApplicationId {applicationId}.");
                                }
                                ApplicationId = applicationId;

                                this.OnApplicationIdUpdated();

                                this.RaiseApplicationRegisteredEvent(ApplicationRegisteredEventArgs.Mode.NewlyRegistered);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (TraceClientModuleInfo.IncludeError)
                            {
                                TraceClientModuleInfo.Error(ex, "Unexpected error on RegisterApplication");
                            }
                            throw;
                        }
                    }
                    else if (applications.Length > 1)
                    {
                        // More than one record for the same ApplicationUri leaves no record to
                        // pick, so this throws. The outer catch then raises
                        // RegisterApplicationFailed and the timer retries later.
                        if (TraceClientModuleInfo.IncludeError)
                        {
                            TraceClientModuleInfo.Error($"GdsRegisterManagement: FindApplication returned {applications.Length} applications. Aborting.");
                        }
                        throw new Exception($"FindApplication returned {applications.Length} applications. verified with a DiscoveryAdmin. Verify with a DiscoveryAdmin.");
                    }
                    else
                    {
                        // Compare application description with what the server has registered, update if required
                        GdsApplicationRecord application = applications[0];
                        // ApplicationUri is not compared because it was the search key. Any
                        // difference in type, product URI, names, discovery URLs or capabilities
                        // triggers an update. Null and empty collections count as different.
                        if (application.ApplicationType != applicationDescription.ApplicationType ||
                            application.ProductUri != applicationDescription.ProductUri ||
                            (!(CompareLocalizedTextCollection(application.ApplicationNames, applicationDescription.ApplicationNames))) ||
                            (!(CompareStringCollection(application.DiscoveryUrls, applicationDescription.DiscoveryUrls))) ||
                            (!(CompareStringCollection(application.ServerCapabilities, applicationDescription.ServerCapabilities))))
                        {
                            // need call UpdateApplication
                            application.ApplicationType = applicationDescription.ApplicationType;
                            // The server's own record is modified in place so that its
                            // ApplicationId and ApplicationUri are sent back unchanged with the
                            // new field values.
                            application.ProductUri = applicationDescription.ProductUri;
                            application.ApplicationNames = applicationDescription.ApplicationNames;
                            application.DiscoveryUrls = applicationDescription.DiscoveryUrls;
                            application.ServerCapabilities = applicationDescription.ServerCapabilities;

                            try
                            {
                                await Client.UpdateApplicationAsync(application).ConfigureAwait(false);
                            }
                            catch (Exception ex)
                            {
                                if (TraceClientModuleInfo.IncludeError)
                                {
                                    TraceClientModuleInfo.Error(ex, "Calling UpdateApplication failed");
                                }
                                throw;
                            }

                            // After an update the id comes from the server record, which normally
                            // equals the stored one on later passes, so the event fires only on
                            // the first pass or when the server record changed.
                            NodeId applicationId = application.ApplicationId;
                            if (applicationId != ApplicationId)
                            {
                                if (TraceClientModuleInfo.IncludeInfo)
                                {
                                    TraceClientModuleInfo.Info($"GdsRegisterManagement: Application with ApplicationId {applicationId} updated at GDS.");
                                }
                                ApplicationId = applicationId;

                                this.OnApplicationIdUpdated();

                                this.RaiseApplicationRegisteredEvent(ApplicationRegisteredEventArgs.Mode.Updated);
                            }
                        }
                        else
                        {
                            // Nothing differs from the server record, so the existing registration
                            // is adopted; this branch is how a restarted application picks up its
                            // id without registering again.
                            if (application.ApplicationId != ApplicationId)
                            {
                                if (TraceClientModuleInfo.IncludeInfo)
                                {
                                    TraceClientModuleInfo.Info($"GdsRegisterManagement: Application ({application.ApplicationUri}) already regitered with ApplicationId {ApplicationId}");
                                }

                                ApplicationId = application.ApplicationId;

                                this.OnApplicationIdUpdated();

                                this.RaiseApplicationRegisteredEvent(ApplicationRegisteredEventArgs.Mode.AlreadyRegistered);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (TraceClientModuleInfo.IncludeWarning)
                    {
                        TraceClientModuleInfo.Warning(ex, "Unexpected error on RegisterIfRequiredAsync");
                    }
                    // Inner catches log specific errors and rethrow, so any failure ends up here
                    // once. The failed event is raised before the exception reaches
                    // DoInitialGdsInteraction's retry logic.
                    RaiseRegisterApplicationFailedEvent(ex);
                    throw;
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= GdsRegisterManagement.RegisterIfRequiredAsync");
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called right after ApplicationId is assigned and before
        /// ApplicationRegistered is raised.
        /// </summary>
        protected virtual void OnApplicationIdUpdated()
        {
        }

        private void RaiseApplicationUnregisteredEvent()
        {
            // The handler is copied to a local so a concurrent unsubscribe between the null check
            // and the call cannot cause a NullReferenceException.
            EventHandler<EventArgs> ApplicationUnregistered = this.ApplicationUnregistered;

            if (ApplicationUnregistered == null)
            {
                return;
            }

            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("Calling ApplicationUnregistered");
            }

            try
            {
                // Handler exceptions are logged and swallowed so a subscriber cannot turn a
                // successful unregistration into a retry.
                ApplicationUnregistered(this, new EventArgs());
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeError)
                {
                    TraceClientModuleInfo.Error(ex, "Unexpected error on ApplicationUnregistered");
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("Done ApplicationUnregistered");
                }
            }
        }

        /// <summary>
        /// Same copy, null-check and swallow pattern as the other Raise helpers. A throwing
        /// BeforeConnect handler does not stop the connection attempt.
        /// </summary>
        private void RaiseBeforeConnectEvent(Session session)
        {
            EventHandler<BeforeConnectEventArgs> BeforeConnect = this.BeforeConnect;

            if (BeforeConnect == null)
            {
                return;
            }

            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("Calling BeforeConnect");
            }

            try
            {
                // The args carry the Session itself, not a copy, so handlers configure the session
                // that will be connected.
                BeforeConnect(this, new BeforeConnectEventArgs(session));
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeError)
                {
                    TraceClientModuleInfo.Error(ex, "Unexpected error on BeforeConnect");
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("Done BeforeConnect");
                }
            }
        }

        /// <summary>
        /// Swallowing handler exceptions here keeps the original connect exception as the one that
        /// is rethrown by ConnectToGdsAsync.
        /// </summary>
        private void RaiseConnectFailedEvent(Exception exception)
        {
            EventHandler<ActionFailedEventArgs> ConnectFailed = this.ConnectFailed;

            if (ConnectFailed == null)
            {
                return;
            }

            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("Calling ConnectFailed");
            }

            try
            {
                ConnectFailed(this, new ActionFailedEventArgs() { Exception = exception });
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeError)
                {
                    TraceClientModuleInfo.Error(ex, "Unexpected error on ConnectFailed");
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("Done ConnectFailed");
                }
            }
        }

        /// <summary>
        /// Called only after ApplicationId has been assigned, so the args carry the new id together
        /// with how it was obtained.
        /// </summary>
        private void RaiseApplicationRegisteredEvent(ApplicationRegisteredEventArgs.Mode mode)
        {
            EventHandler<ApplicationRegisteredEventArgs> ApplicationRegistered = this.ApplicationRegistered;

            if (ApplicationRegistered == null)
            {
                return;
            }

            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("Calling ApplicationRegistered");
            }

            try
            {
                // Mode tells subscribers whether the id came from a new registration, an update of
                // a differing record, or an unchanged existing record.
                ApplicationRegistered(this, new ApplicationRegisteredEventArgs() { ApplicationId = this.ApplicationId, RegisteredApplicationMode = mode });
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeError)
                {
                    TraceClientModuleInfo.Error(ex, "Unexpected error on ApplicationRegistered");
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("Done ApplicationRegistered");
                }
            }
        }

        /// <summary>
        /// Handler exceptions are swallowed so the caller still rethrows the original registration
        /// error.
        /// </summary>
        private void RaiseRegisterApplicationFailedEvent(Exception exception)
        {
            EventHandler<ActionFailedEventArgs> RegisterApplicationFailed = this.RegisterApplicationFailed;

            if (RegisterApplicationFailed == null)
            {
                return;
            }

            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("Calling RegisterApplicationFailed");
            }

            try
            {
                RegisterApplicationFailed(this, new ActionFailedEventArgs() { Exception = exception });
            }
            catch (Exception ex)
            {
                if (TraceClientModuleInfo.IncludeError)
                {
                    TraceClientModuleInfo.Error(ex, "Unexpected error on RegisterApplicationFailed");
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("Done RegisterApplicationFailed");
                }
            }
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Fixed at construction; every description, session and URL lookup reads from this
        /// instance.
        /// </summary>
        protected ApplicationInstanceBase Application { get; }
        /// <summary>
        /// Non-null from a successful Start onward; Start treats a non-null value as already
        /// running.
        /// </summary>
        protected GdsSettings Settings { get; set; }
        /// <summary>
        /// Non-null only while a timer callback holds a connection; DisposeMembers resets it to
        /// null.
        /// </summary>
        protected Session Session { get; private set; }
        /// <summary>
        /// Valid only after ConnectToGdsAsync has connected Session; it is disposed but not cleared
        /// by DisposeMembers.
        /// </summary>
        protected CertificateDirectoryClient Client { get; set; }
        /// <summary>
        /// Replaced by each scheduling step (Start, Stop, and the retry paths) and disposed by the
        /// callback it triggers.
        /// </summary>
        protected Timer Timer { get; set; }
        /// <summary>
        /// Null until the first successful registration pass; it is then kept and used by
        /// DoUnregister.
        /// </summary>
        protected NodeId ApplicationId { get; private set; }
        /// <summary>
        /// Request timeout applied to each new Session; 0 keeps the session default.
        /// </summary>
        public int OperationTimeout { get; set; }
        #endregion
    }
}
