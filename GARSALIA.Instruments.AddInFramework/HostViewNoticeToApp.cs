namespace GARSALIA.Instruments.AddInFramework
{
    /// <summary>
    /// A notice a host view (adapter) pushes to the application, e.g. when a call into the add-in failed.
    /// </summary>
    public class HostViewNoticeToApp
    {
        public HostViewNoticeToApp(object sender, string text, bool shutdownRequired = false)
        {
            Sender = sender;
            AugmentingData = text;
            ShutdownRequired = shutdownRequired;
        }

        public object Sender { get; }

        public string AugmentingData { get; }

        public bool ShutdownRequired { get; }
    }
}
