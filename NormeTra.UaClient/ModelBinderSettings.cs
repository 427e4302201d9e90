#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Contains options that can be used to configure
    /// how a ModelBinder works.
    /// </summary>
    public class ModelBinderSettings
    {
        /// <summary>
        /// How long the binder will remain active before session/subscription is closed.
        /// </summary>
        public double Lifetime { get; set; }

        /// <summary>
        /// The default sampling rate to use when creating monitored items.
        /// </summary>
        public double PreferredSamplingInterval { get; set; }

        /// <summary>
        /// Initializes the settings with the default values.
        /// </summary>
        public ModelBinderSettings()
        {
            // Every new instance starts from these values until a caller sets the properties.
            Lifetime = 0;
            PreferredSamplingInterval = 250;
        }

        /// <summary>
        /// Converts to the toolkit client settings.
        /// </summary>
        internal ToolkitClientSettings ToToolkitClientSettings()
        {
            // Only Lifetime is copied across. PreferredSamplingInterval is not carried into the
            // toolkit settings, and every other toolkit property keeps its own default.
            return new ToolkitClientSettings() { 
                Lifetime = Lifetime
            };
        }
    }
}
