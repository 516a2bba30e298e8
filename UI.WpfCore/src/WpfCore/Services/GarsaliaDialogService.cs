using System;
using System.Composition;
using System.Threading.Tasks;
using System.Windows;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;

namespace UI.WpfCore.Services
{
    /// <summary>
    /// Shows a dialog view model in its window: the view is found by the view-model convention
    /// (name without "Model", or the view model's MatchingViewOverride), gets the view model as
    /// DataContext and is owned by the given window or, if allowed, the main window. A view that
    /// is not a window is hosted in a plain one. GarsaliaWindow itself closes on the driver's
    /// CloseDialog and asks its Closing().
    /// </summary>
    [Export(typeof(IGarsaliaDialogService))]
    [Shared]
    public class GarsaliaDialogService : IGarsaliaDialogService
    {
        public Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
        {
            return OnUiThread(() =>
            {
                var window = CreateWindow(viewModel, owner, useDefaultOwner);
                window.ShowDialog();
            });
        }

        public Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
        {
            return ShowDialog(IoC.Current.Container.GetInstance<TViewType>(), owner, useDefaultOwner);
        }

        public void Show(IDriveDialog viewModel, Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true)
        {
            OnUiThread(() =>
            {
                var window = CreateWindow(viewModel, owner, useDefaultOwner);
                if (onClose != null)
                    window.Closed += (s, e) => onClose();
                window.Show();
            });
        }

        public void Show<TViewType>(Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog
        {
            Show(IoC.Current.Container.GetInstance<TViewType>(), onClose, owner, useDefaultOwner);
        }

        private static Window CreateWindow(IDriveDialog viewModel, IGarsaliaWindow owner, bool useDefaultOwner)
        {
            var view = CreateView(viewModel);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, Title = viewModel.Title };
            window.DataContext = viewModel;
            var ownerWindow = owner as Window ?? (useDefaultOwner ? Application.Current?.MainWindow : null);
            if (ownerWindow != null && !ReferenceEquals(ownerWindow, window) && ownerWindow.IsVisible)
                window.Owner = ownerWindow;
            if (!(window is WindowSupport.GarsaliaWindow))
                viewModel.CloseDialog += (s, e) => window.Dispatcher.BeginInvoke(new Action(window.Close));
            return window;
        }

        private static object CreateView(IDriveDialog viewModel)
        {
            var viewName = (viewModel as ViewBoss)?.MatchingViewOverride ?? viewModel.GetType().Name.Replace("Model", "");
            var viewType = ReflectionHelper.GetView(viewName)
                           ?? throw new InvalidOperationException($"No view named '{viewName}' for {viewModel.GetType().Name}.");
            return IoC.Current.Container.GetInstance(viewType);
        }

        private static Task OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return Task.CompletedTask;
            }
            return dispatcher.InvokeAsync(action).Task;
        }
    }
}
