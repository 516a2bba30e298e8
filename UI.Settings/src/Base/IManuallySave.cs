namespace UI.Settings.Base
{
    /// <summary>
    /// A settings profile that is written only when Save is called (for example on OK of the options
    /// dialog); other profiles are written on every property change.
    /// </summary>
    public interface IManuallySave
    {
    }
}
