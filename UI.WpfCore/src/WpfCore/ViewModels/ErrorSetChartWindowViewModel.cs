/*
 * Window form of the error set chart, adding nothing to its base.
 */
namespace UI.WpfCore.ViewModels
{
    public class ErrorSetChartWindowViewModel : ErrorSetChartViewModel
    {
        public ErrorSetChartWindowViewModel()
        {
        }
    }
}
