namespace WorldClock.Resources
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One resource instance shared by all LocalizedStrings objects. The instance property
        /// exists so XAML can bind to it.
        /// </summary>
        private static AppResources localizedresources = new AppResources();

        public AppResources LocalizedResources { get { return localizedresources; } }
    }
}
