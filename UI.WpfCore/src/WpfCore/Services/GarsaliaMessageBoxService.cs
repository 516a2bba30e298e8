/*
 * Shows modal message boxes from any thread and returns the button that closed them. ShowError,
 * ShowInformation and ShowWarning go through ShowMessage, which builds a preset GarsaliaMessageBox
 * in CreateDialog and passes it to ShowModal. ShowCustom hands a caller-built box straight to
 * ShowModal. ShowModal picks an owner from the instance ParentWindow or the static DefaultWindow
 * shared by all instances, runs the injected IGarsaliaMessageBox view on the dispatcher thread,
 * and blocks the caller until that view returns. The chosen button is then read back from the
 * options object's Result.
 */
namespace UI.WpfCore.Services
{
    using System;
    using System.Composition;
    using System.Threading;

    using UI.BusinessLogic.ViewModels.Base;
    using UI.Injection;
    using UI.Interfaces;
    using UI.Interfaces.UI;
    using UI.Localization;
    using UI.WpfCore.WindowSupport;

    /// <inheritdoc />
    [Export(typeof(IGarsaliaMessageBoxService))]
    public class GarsaliaMessageBoxService : GarsaliaLightVmBase, IGarsaliaMessageBoxService
    {
        /// <inheritdoc />
        [ImportingConstructor]
        public GarsaliaMessageBoxService()
        {
        }

        /// <summary>
        /// Gets or sets default parent window.
        /// </summary>
        public static IGarsaliaWindow DefaultWindow { get; set; }

        /// <summary>
        /// Gets or sets parent window.
        /// </summary>
        public IGarsaliaWindow ParentWindow { get; set; }

        /// <summary>
        /// Event, raised  just before message box is shown.
        /// </summary>
        public event EventHandler PreviewShow;

        /// <summary> Display an error. </summary>
        public void ShowError(string title, string header, string message, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
        {
            // The button result is discarded, since every preset box reached from here offers only
            // Ok.
            ShowMessage(title, header, message, Interfaces.Dialogs.DialogIcon.Error, location);
        }

        /// <inheritdoc />
        public void ShowInformation(string title, string header, string message, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
        {
            ShowMessage(title, header, message, Interfaces.Dialogs.DialogIcon.Information, location);
        }

        /// <inheritdoc />
        public void ShowWarning(string title, string header, string message, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
        {
            ShowMessage(title, header, message, Interfaces.Dialogs.DialogIcon.Warning, location);
        }

        /// <inheritdoc />
        public Interfaces.Dialogs.DialogButton ShowCustom(GarsaliaMessageBox options)
        {
            // The options are used as given, so the caller sets buttons, shortcuts and icon. The
            // return value is whatever Result the options hold once the view has returned.
            return this.ShowModal(options);
        }

        #region Modal interface
        /// <summary>
        /// Handles owner selection, thread marshalling and result retrieval for every box this
        /// service shows.
        /// </summary>
        private Interfaces.Dialogs.DialogButton ShowModal(GarsaliaMessageBox message)
        {
            this.PreviewShow?.Invoke(this, null);

            // The instance parent takes priority over the static default; the cast throws if the
            // window is not an GarsaliaWindow.
            var windowSupportParentWindow = (GarsaliaWindow)(this.ParentWindow ?? DefaultWindow);
            // An owner that is not currently visible is replaced by null, so the view opens
            // without an owner instead of being attached to a hidden window.
            if (windowSupportParentWindow is not null && !windowSupportParentWindow.IsVisible)
                windowSupportParentWindow = null;

            // On the dispatcher thread the view is shown directly. Waiting on the event below from
            // this thread would block forever, because the queued work could never run.
            if (Dispatcher.CheckAccess())
                Injector.GetInstance<Interfaces.Dialogs.WarningViews.IGarsaliaMessageBox>()
                        ?.ShowModal(message, windowSupportParentWindow);
            else
            {
                // From any other thread the show is queued on the dispatcher. This thread then
                // waits on the event until the view's ShowModal has returned, so the call stays
                // synchronous for the caller.
                var wait = new ManualResetEvent(false);
                Dispatcher.BeginInvoke(() =>
                {
                    // If the injector returns null, nothing is shown but the event is still set.
                    // The caller is released and gets the options' current Result.
                    Injector.GetInstance<Interfaces.Dialogs.WarningViews.IGarsaliaMessageBox>()
                            ?.ShowModal(message, windowSupportParentWindow);
                    wait.Set();
                });
                wait.WaitOne();
            }

            // Result is read from the same options object handed to the view, after the view has
            // returned on either path.
            return message.Result;
        }

        private void ShowMessage(string title, string header, string message, Interfaces.Dialogs.DialogIcon icon, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
        {
            var dialog = CreateDialog(title, header, message, icon, location);

            // ShowModal raises PreviewShow again, so handlers run twice for each preset message
            // and once for ShowCustom.
            this.PreviewShow?.Invoke(this, null);

            this.ShowModal(dialog);
        }

        /// <summary>
        /// Maps an icon to a preset box. Information, Stop, Error and Warning get a single Ok
        /// button with shortcut 'O'. Question gets Yes on the right and No on the left, with No as
        /// the default. Only a null title falls back to the localized name for the icon; an empty
        /// title is kept. An icon value without a case returns null. For example, ShowWarning(null,
        /// "h", "m") yields the title Strings.Warning, the exclamation icon and an Ok button.
        /// </summary>
        private static GarsaliaMessageBox CreateDialog(string title, string header, string message, Interfaces.Dialogs.DialogIcon icon, GarsaliaMessageBox.StartupLocation location = GarsaliaMessageBox.StartupLocation.CenterOwner)
        {
            GarsaliaMessageBox dialog = null;

            switch (icon)
            {
                // Information sets no icon resource name.
                case Interfaces.Dialogs.DialogIcon.Information:
                    {
                        dialog = new GarsaliaMessageBox
                                 {
                                     Title = title ?? Strings.Information,
                                     Header = header,
                                     Message = message,
                                     IconResource = string.Empty,
                                     RightButton = Interfaces.Dialogs.DialogButton.Ok,
                                     DefaultButton = Interfaces.Dialogs.DialogButton.Ok,
                                     RightButtonShortcut = 'O',
                                     Location = location
                                 };
                        break;
                    }
                // Question is not reached from this class's public methods. It is the only preset
                // with two buttons, and its default is the declining button.
                case Interfaces.Dialogs.DialogIcon.Question:
                    {
                        dialog = new GarsaliaMessageBox
                                 {
                                     Title = title ?? Strings.Question,
                                     Header = header,
                                     Message = message,
                                     IconResource = string.Empty,
                                     RightButton = Interfaces.Dialogs.DialogButton.Yes,
                                     LeftButton = Interfaces.Dialogs.DialogButton.No,
                                     DefaultButton = Interfaces.Dialogs.DialogButton.No,
                                     RightButtonShortcut = 'Y',
                                     LeftButtonShortcut = 'N',
                                     Location = location
                                 };
                        break;
                    }
                // Stop and Warning share the exclamation icon and differ only in their fallback
                // title, while Error uses the stop icon.
                case Interfaces.Dialogs.DialogIcon.Stop:
                    {
                        dialog = new GarsaliaMessageBox
                                 {
                                     Title = title ?? Strings.Halt_,
                                     Header = header,
                                     Message = message,
                                     IconResource = "ExclamationIconForDialog",
                                     RightButton = Interfaces.Dialogs.DialogButton.Ok,
                                     DefaultButton = Interfaces.Dialogs.DialogButton.Ok,
                                     RightButtonShortcut = 'O',
                                     Location = location
                                 };
                        break;
                    }
                case Interfaces.Dialogs.DialogIcon.Error:
                    {
                        dialog = new GarsaliaMessageBox
                                 {
                                     Title = title ?? Strings.Error,
                                     Header = header,
                                     Message = message,
                                     IconResource = "StopIconForDialog",
                                     RightButton = Interfaces.Dialogs.DialogButton.Ok,
                                     DefaultButton = Interfaces.Dialogs.DialogButton.Ok,
                                     RightButtonShortcut = 'O',
                                     Location = location
                                 };
                        break;
                    }
                case Interfaces.Dialogs.DialogIcon.Warning:
                    {
                        dialog = new GarsaliaMessageBox
                                 {
                                     Title = title ?? Strings.Warning,
                                     Header = header,
                                     Message = message,
                                     IconResource = "ExclamationIconForDialog",
                                     RightButton = Interfaces.Dialogs.DialogButton.Ok,
                                     DefaultButton = Interfaces.Dialogs.DialogButton.Ok,
                                     RightButtonShortcut = 'O',
                                     Location = location
                                 };
                        break;
                    }
            }

            return dialog;
        }
        #endregion
    }
}
