using GARSALIA.Logging;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.ViewModels.Base
{
    /// <summary>
    /// Base of the view models shown in the docking panes (tree, tools, properties, criteria,
    /// graphics, watch windows). Its view is the one named after it without "Model" (as for
    /// ViewBoss), made on first use, unless one is handed in with SetView.
    /// </summary>
    public abstract class PaneViewModelBase : ViewModelBase, UI.Interfaces.Managers.IGarsaliaViewModel
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PaneViewModelBase");

        private IView _view;

        protected PaneViewModelBase(IFacade facade,
            bool reactToUnitChangeEvent = true,
            bool reactToWorkingFrameChangeEvent = true,
            bool reactToApplicationOptionsChangeEvent = true)
            : base(reactToUnitChangeEvent, reactToWorkingFrameChangeEvent, reactToApplicationOptionsChangeEvent, true, facade)
        {
        }

        public IView View
        {
            get
            {
                if (_view == null)
                {
                    var viewType = ReflectionHelper.GetView(GetType().Name.Replace("Model", ""));
                    if (viewType == null)
                    {
                        logger.Warn($"No view found for {GetType().Name}.");
                        return null;
                    }
                    SetView(Injector.GetInstance(viewType) as IView);
                }
                return _view;
            }
        }

        public void SetView(IView view)
        {
            _view = view;
            if (_view != null)
            {
                _view.DataContext = this;
            }
            RaisePropertyChanged(nameof(View));
        }
    }
}
