/*
 * Lets a view expose its title-bearing view model to the dialog.
 */
namespace UI.Licensing
{
    public interface IViewWithTitle
    {
        IViewModelWithTitle ViewModel { get; }
    }
}
