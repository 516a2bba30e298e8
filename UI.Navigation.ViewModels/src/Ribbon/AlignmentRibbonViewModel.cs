/*
 * An empty ribbon view model that composition exports as one shared instance.
 */
using System.Composition;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.Navigation.ViewModels.Ribbon
{
    [Export]
    [System.Composition.Shared]
    public class AlignmentRibbonViewModel : ViewModelBase
    {
    }
}
