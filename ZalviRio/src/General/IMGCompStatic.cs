namespace ZalviRio.General
{
    /// <summary>
    /// Static-side contract of MGComp; the component base offers no static services.
    /// </summary>
    public interface IMGCompStatic
    {
    }
}
