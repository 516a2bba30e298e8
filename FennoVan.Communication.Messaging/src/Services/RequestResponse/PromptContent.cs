namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    /// <summary>
    /// Mater enum to have all different known content values for a prompt. 
    /// <para>Will never be delivered with dataevents!</para> 
    /// </summary>
    public enum PromptContent
    {
        /// <summary>
        /// Currently the only prompt content value.
        /// </summary>
        DeleteDependencies
    }
}
