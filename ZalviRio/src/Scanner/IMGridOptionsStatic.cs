namespace ZalviRio.Scanner
{
    /// <summary>
    /// Static-side contract of MGridOptions; grid options offer no static services.
    /// </summary>
    public interface IMGridOptionsStatic
    {
    }
}
