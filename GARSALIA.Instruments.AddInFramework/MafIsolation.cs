namespace GARSALIA.Instruments.AddInFramework
{
    /// <summary>
    /// How an add-in is isolated and how its exceptions are handled; crosses the pipeline as an int.
    /// </summary>
    public enum MafIsolation
    {
        NoAttempt = 0,
        Preserve,
        Abandon,
        Propagate,
        InAppDomain,
        InPartialTrust
    }
}
