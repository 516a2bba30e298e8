/*
 * Gives code that only sees IApplicationHelper a way to shut the application down, find an open
 * window by its type, stop the calling thread's dispatcher, and bring the main window to the
 * front. The shutdown and bring-to-front steps are queued through an IDispatcher resolved from IoC
 * on each call, and the caller gets that work back as a Task.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.UI;

namespace UI.WpfCore.Services
{
    [System.Composition.Export(typeof(IApplicationHelper))]
    public class ApplicationHelper : IApplicationHelper
    {
        public Task KillApplication()
        {
            var dispatcher = IoC.GetInstance<IDispatcher>();
            return dispatcher.BeginInvoke(() =>
            {
                var mainWindow = Application.Current?.MainWindow;
                // Shutdown is skipped when there is no main window, so the returned task completes
                // without ending the application.
                if (mainWindow == null)
                    return;

                if (Application.Current != null)
                    Application.Current.Shutdown();
            });
        }

        public IGarsaliaWindow FirstWindowOfType<TWindowType>() where TWindowType : class, IGarsaliaWindow
        {
            return Application.Current?.Windows.OfType<TWindowType>().FirstOrDefault();
        }

        public void ShutdownCurrentThread() 
        {
            // Stops the dispatcher of whichever thread calls this, which is not necessarily the UI
            // thread.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        public Task ShowMainWindowForFennoVan()
        {
            var dispatcher = IoC.GetInstance<IDispatcher>();
            return dispatcher.BeginInvoke(() =>
            {
                Window window = Application.Current.MainWindow;
            
                if(!window.IsVisible)
                    window.Show();
            
                if(window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
            
                window.Activate();
                // Setting Topmost on and then off raises the window above the others once without
                // leaving it pinned on top.
                window.Topmost = true;
                window.Topmost = false;
                window.Focus();
            });
        }
    }
}
