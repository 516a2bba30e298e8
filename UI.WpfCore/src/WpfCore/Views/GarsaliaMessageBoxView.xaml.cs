/*
 * Shows a message dialog with up to three buttons configured from a message box view model, with
 * each button's keyboard shortcut underlined in its label. ShowModal and ShowNonModal both call
 * FillButtons before showing the window. FillButtons sets the start position and fills each button
 * slot. It attaches click and key handlers that store the chosen button in vm.Result and close the
 * window, then applies the icon and DataContext. Shortcut characters become WPF keys through the
 * Win32 VkKeyScan call.
 */
using System;
using System.Composition;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UI.BusinessLogic.Helpers;
using UI.Interfaces;
using UI.Interfaces.Dialogs;
using UI.Interfaces.Dialogs.WarningViews;
using UI.Interfaces.UI;
using UI.Localization;
using UI.WpfCore.WindowSupport;
using Key = System.Windows.Input.Key;

namespace UI.WpfCore.Views
{
    [Export(typeof(IGarsaliaMessageBox))]
    public partial class GarsaliaMessageBoxView : GarsaliaWindow, IGarsaliaMessageBox
    {
        /// <summary>
        /// Win32 import used by ResolveKey to turn a shortcut character into a virtual-key code for
        /// the current keyboard layout.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern short VkKeyScan(char ch);

        public GarsaliaMessageBoxView()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Converts a character to a WPF Key so that KeyDown events can be compared against a
        /// button shortcut.
        /// </summary>
        private static Key ResolveKey(char charToResolve)
        {
            return KeyInterop.KeyFromVirtualKey(VkKeyScan(charToResolve));
        }

        public void ShowModal(GarsaliaMessageBox vm, IGarsaliaWindow parent)
        {
            // Unlike ShowNonModal, the modal path turns off hotkey forwarding and the taskbar
            // entry before showing.
            this.ForwardHotkeys = false;
            this.ShowInTaskbar = false;
            this.FillButtons(vm);
            // A parent that is not a Window gives a null Owner.
            this.Owner = parent as Window;
            // ShowDialog blocks until the window closes; if a button or shortcut closed it,
            // vm.Result holds that button.
            this.ShowDialog();
        }

        private void FillButtons(GarsaliaMessageBox vm)
        {
            // Any other Location value leaves the window's startup location as it was.
            switch (vm.Location)
            {
                case GarsaliaMessageBox.StartupLocation.CenterOwner:
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    break;
                case GarsaliaMessageBox.StartupLocation.CenterScreen:
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    break;
                case GarsaliaMessageBox.StartupLocation.None:
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    break;
            }

            // Left and middle start hidden and become visible only when the view model supplies a
            // button for them; the right button keeps its XAML visibility.
            this.LeftButton.Visibility = this.MiddleButton.Visibility = Visibility.Hidden;

            // Applied to each slot: a null DialogButton leaves the slot untouched; otherwise it
            // shows the button, sets its label and wires the result-and-close handlers.
            var fillButton = new Action<DialogButton?, Button, char>((button, target, shortcut) =>
            {
                if (button == null)
                {
                    return;
                }

                target.Visibility = Visibility.Visible;
                target.Content = GetFormattedTextBlock(button.Value, shortcut);
                target.Click += delegate
                {
                    vm.Result = button.Value;
                    this.Close();
                };

                // The default button also reacts to Enter and takes a foreground brush from
                // application resources; TryFindResource gives null if that resource is absent.
                if (vm.DefaultButton == button)
                {
                    target.IsDefault = true;
                    ((TextBlock)target.Content).Foreground = Application.Current.TryFindResource("DefaultButtonForegroundBrush") as SolidColorBrush;
                }

                // IsCancel lets Escape trigger this button.
                target.IsCancel = vm.CancelButton == button;

                // The null character means the slot has no shortcut.
                if (shortcut != default(char))
                {
                    // Each shortcut adds its own window-wide KeyDown handler. Lowercasing keeps
                    // VkKeyScan's shift-state byte at zero for letters, so 'Y' resolves to the
                    // bare Y key.
                    this.KeyDown += delegate(object s, KeyEventArgs e)
                        {
                            if (e.Key == ResolveKey(char.ToLower(shortcut)))
                            {
                                vm.Result = button.Value;
                                this.Close();
                            }
                        };
                }
            });

            fillButton(vm.LeftButton, this.LeftButton, vm.LeftButtonShortcut);
            fillButton(vm.MiddleButton, this.MiddleButton, vm.MiddleButtonShortcut);
            fillButton(vm.RightButton, this.RightButton, vm.RightButtonShortcut);

            // Tab order runs left to right whatever buttons are visible.
            this.LeftButton.TabIndex = 0;
            this.MiddleButton.TabIndex = 1;
            this.RightButton.TabIndex = 2;

            // A blank IconResource keeps the icon template from the XAML.
            if (!string.IsNullOrWhiteSpace(vm.IconResource))
            {
                this.IconControl.Template = Application.Current.TryFindResource(vm.IconResource) as ControlTemplate;
            }

            this.DataContext = vm;
        }

        /// <summary>
        /// Returns at once; vm.Result is set later by a button or shortcut handler.
        /// </summary>
        public void ShowNonModal(GarsaliaMessageBox vm, IGarsaliaWindow parent)
        {
            this.FillButtons(vm);
            this.Owner = parent as Window;
            this.Show();
        }

        /// <summary>
        /// Builds the label from the button's localized text, underlining the first
        /// case-insensitive match of the shortcut character.
        /// </summary>
        private static TextBlock GetFormattedTextBlock(DialogButton button, char shortcut)
        {
            var ret = new TextBlock();

            var text = EnumHelper.GetLocalizationKey(button).Translate();

            if (shortcut == default(char))
            {
                ret.Text = text;
                return ret;
            }

            var startIndex = text.IndexOf(shortcut.ToString(), StringComparison.OrdinalIgnoreCase);

            // A shortcut that does not occur in the text gives a plain label.
            if (startIndex == -1)
            {
                ret.Text = text;
                return ret;
            }

            // A one-character label is underlined whole.
            if (text.Length == 1)
            {
                ret.Inlines.Add(new Underline(new Run(text)));
                return ret;
            }

            if (startIndex == 0)
            {
                ret.Inlines.Add(new Underline(new Run($"{text[0]}")));
                ret.Inlines.Add(new Run(text.Substring(1)));
                return ret;
            }

            // A match inside the text gives three runs, e.g. "Save" with 'v': startIndex 2 gives
            // "Sa", underlined "v", "e".
            if (startIndex < text.Length-1)
            {
                ret.Inlines.Add(new Run(text.Substring(0, startIndex)));
                ret.Inlines.Add(new Underline(new Run($"{text[startIndex]}")));
                ret.Inlines.Add(new Run(text.Substring(startIndex+1)));
                return ret;
            }

            // A match on the last character gives the prefix and the underlined letter, with no
            // trailing run.
            ret.Inlines.Add(new Run(text.Substring(0, startIndex)));
            ret.Inlines.Add(new Underline(new Run($"{text[startIndex]}")));
            return ret;
        }
    }
}
