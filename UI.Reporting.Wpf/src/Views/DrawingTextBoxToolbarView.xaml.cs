/*
 * Shows or hides a text-formatting toolbar to match the drawing selection, and links the toolbar's
 * view model to the rich text boxes of the selected text-box annotations. On load it subscribes to
 * selection changes. Each change is queued to the dispatcher, which either collapses the toolbar
 * and clears the map, or rebuilds the map from annotation to RadRichTextBox and selects all the
 * text in those boxes. Field-menu handlers build new field instances and insert them only when a
 * single box is selected. The remaining handlers keep the font, size and alignment controls in
 * step with the multi-box command objects they are bound to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Fields;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Injection;
using UI.Interfaces.Reports;
using UI.Localization;
using UI.Reporting.Wpf.Helpers;
using UI.Reporting.Wpf.ViewModels;
using UI.Reporting.Wpf.RichTextBoxCommands;
using UI.WpfCore.Base;
using UI.WpfCore.Services;

namespace UI.Reporting.Wpf.Views
{
    /// <summary>
    /// Interaction logic for DrawingTextBoxToolbarView.xaml
    /// </summary>
    public partial class DrawingTextBoxToolbarView : GarsaliaViewBase
    {
        /// <summary>
        /// Cast on every access, so it always reflects the current DataContext; it yields null for
        /// any other DataContext type.
        /// </summary>
        private DrawingTextBoxToolbarViewModel vm => DataContext as DrawingTextBoxToolbarViewModel;
        /// <summary>
        /// Subscription handle from the selection event manager. It is disposed on Unloaded so a
        /// removed toolbar stops receiving selection events.
        /// </summary>
        private IDisposable _selectionToken;

        /// <summary>
        /// Host window of the drawing. SelectionChanged searches its DrawingView visual tree for
        /// the selected text box views, so it must be set before a selection change arrives.
        /// </summary>
        public DrawingWindowView DrawingWindowView { get; set; }


        public DrawingTextBoxToolbarView()
        {
            InitializeComponent();

            // Subscribing on Loaded and disposing on Unloaded limits the subscription to the time
            // the view is in the visual tree. vm and its SelectionManager must already be set when
            // Loaded fires.
            Loaded += (sender, args) => { _selectionToken = vm.SelectionManager.EventManager.Register(DrawingSelectionEvents.SelectionChanged, SelectionChanged); }; 
            Unloaded += (sender, args) => _selectionToken?.Dispose();
        }


        /// <summary>
        /// The work is queued through the application's dispatcher, so the visibility change and
        /// the visual-tree search run as a dispatched UI operation rather than inside the event
        /// raise.
        /// </summary>
        private void SelectionChanged()
        {
            IoC.Current.Container.GetInstance<IDispatcher>().BeginInvoke(() =>
            {
                // The toolbar applies only when the selection is non-empty and every item is a
                // text box annotation, so a single other item among them hides it. Any() is needed
                // because All() returns true for an empty list.
                if (vm.SelectionManager.SelectedItems.Any() && vm.SelectionManager.SelectedItems.All(s => s is DrawingAnnotationToyViewModel { AnnotationType: AnnotationType.TextBox }))
                {
                    Visibility = Visibility.Visible;
                    // Selected items are matched back to their on-screen views through each
                    // wrapper's IsSelected data context, because the toolbar needs the actual
                    // RadRichTextBox controls and not just the view models.
                    LoadToolBar(DrawingWindowView.DrawingView.ChildrenOfType<DrawingItemWrapper>()
                                                 .Where(d => d.DataContext is DrawingItemBaseToyViewModel { IsSelected: true } && d.Content is DrawingTextBoxView)
                                                 .Select(d => d.Content as DrawingTextBoxView).ToList());
                } else
                {
                    Visibility = Visibility.Collapsed;
                    // Null-conditional because the map only exists once LoadToolBar has run.
                    vm.SelectedTextBoxes?.Clear();
                }
            });
        }

        private void LoadToolBar(List<DrawingTextBoxView> textBoxes)
        {
            // A new dictionary replaces the map from the previous selection instead of clearing
            // it.
            vm.SelectedTextBoxes = new Dictionary<DrawingAnnotation, RadRichTextBox>();
            foreach (DrawingTextBoxView textBox in textBoxes)
            {
                // Keyed by the annotation model. Dictionary.Add throws if two views carry the same
                // annotation.
                vm.SelectedTextBoxes.Add(((TextBoxAnnotationViewModel)textBox.DataContext).Toy, textBox.TextBox);
                // Selecting all the text makes formatting applied from the toolbar cover the whole
                // content of each box.
                textBox.TextBox.Document.Selection.SelectAll();
            }

            // FieldMenu is part of the ribbon's template, so it is looked up by name there. If the
            // template has not produced it, this step is skipped.
            if (TextRibbon.Template.FindName("FieldMenu", TextRibbon) is Menu fieldMenu)
            {
                // UpdateTextWithField inserts only into a single box, so the menu is enabled only
                // when exactly one focusable box is selected.
                fieldMenu.IsEnabled = vm.SelectedTextBoxes.Count == 1 && vm.SelectedTextBoxes.First().Value.IsFocusable;
            }

            // Lets the commands re-evaluate their state against the new map.
            vm.RefreshCommands();
        }

        /// <summary>
        /// The clicked item's DataContext is a template field, and a new instance of the same kind
        /// is built for insertion. Page and page-total fields get a "#" text delegate. Unit fields
        /// get a delegate that reads the building's current display units and translates their
        /// localization key each time it is called.
        /// </summary>
        private void FieldItem_OnClick(object sender, RoutedEventArgs e)
        {
            RtbField selectedField = (e.OriginalSource as MenuItem)?.DataContext as RtbField;
            RtbField newField = null;

            switch (selectedField)
            {
                case RtbPageField _:
                    newField = new RtbPageField(() => "#");
                    break;
                case RtbPageTotalField _:
                    newField = new RtbPageTotalField(() => "#");
                    break;
                case RtbLengthUnitsField _:
                    newField = new RtbLengthUnitsField(() =>EnumHelper.GetLocalizationKey(vm.Facade.Building.Converter.DisplayFormatter.LengthUnits).Translate());
                    break;
                case RtbAngleUnitsField _:
                    newField = new RtbAngleUnitsField(() => EnumHelper.GetLocalizationKey(vm.Facade.Building.Converter.DisplayFormatter.AngleUnits).Translate());
                    break;
                default:
                    // Same value as selectedField. It is null when the click came from an item
                    // whose DataContext is not an RtbField.
                    newField = (e.OriginalSource as MenuItem)?.DataContext as RtbField;
                    break;
            }

            UpdateTextWithField(newField);
        }

        /// <summary>
        /// Only CodeBasedField instances are inserted. Anything else, including null, is ignored,
        /// and so is any selection of zero or several boxes.
        /// </summary>
        private void UpdateTextWithField(IRtbField selectedField)
        {
            if (selectedField is CodeBasedField field)
            {
                if (vm.SelectedTextBoxes.Count == 1)
                {
                    vm.SelectedTextBoxes.First().Value.InsertField(field);
                }
            }
        }

        /// <summary>
        /// async void because it is an event handler. A null result from AddCustomField inserts
        /// nothing.
        /// </summary>
        private async void AddItem_OnClick(object sender, RoutedEventArgs e)
        {
            IRtbCustomField newField = await vm.AddCustomField();

            if (newField != null)
            {
                UpdateTextWithField(newField);
            }
        }

        /// <summary>
        /// Raising a change for CustomFields when the submenu opens makes its bindings re-read the
        /// list, so newly added custom fields appear.
        /// </summary>
        private void MenuItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            vm.RaisePropertyChanged(nameof(vm.CustomFields));
        }

        /// <summary>
        /// Handles both palette closing and focus recovery after a colour drop-down closes.
        /// </summary>
        private void ColorEditor_DropdownClosed(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            ColorBindable dataContext = element?.DataContext as ColorBindable;

            // Close the color picker.
            if (dataContext?.Color != null)
            {
                dataContext.Color.IsPaletteOpen = false;
            }

            // If the drop down we are closing had focus, focus on selected element then clear focus this will close all popups.
            if (Keyboard.FocusedElement is RadSplitButton)
            {
                // Walks up the visual tree to the nearest focusable UIElement. If none is found,
                // the main window takes focus instead.
                UIElement element1 = element.FindVisualAncestorOfType<UIElement>();
                while (element1?.Focusable == false)
                {
                    element1 = element1.FindVisualAncestorOfType<UIElement>();
                }

                // The focus scope is read before keyboard focus is cleared. SetFocusedElement then
                // sets logical focus within that scope.
                DependencyObject focusScope = FocusManager.GetFocusScope(element);
                Keyboard.ClearFocus();
                FocusManager.SetFocusedElement(focusScope, element1 ?? Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// When the data context changes, a null DisplayFamily clears the selection (index -1).
        /// Otherwise the first item whose string form equals the family's string form is selected.
        /// If no item matches, the previous selection is left as it is.
        /// </summary>
        private void FontPicker_NewDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(((sender as RadRibbonComboBox)?.DataContext is MultiChangeFontFamilyCommand dataContext))) { return; }

            RadRibbonComboBox control = (RadRibbonComboBox)sender;

            if (dataContext.DisplayFamily == null)
            {
                control.SelectedIndex = -1;
                return;
            }

            var items = control.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (dataContext.DisplayFamily.ToString() == items[i].ToString())
                {
                    control.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Pushes the user's choice back to the command. A selection that is not a FontFamily, such
        /// as a cleared one, is ignored.
        /// </summary>
        private void FontPicker_MultiSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(((sender as FrameworkElement)?.DataContext is MultiChangeFontFamilyCommand dataContext))) { return; }

            if ((sender as RadRibbonComboBox)?.SelectedValue is FontFamily newValue)
            {
                dataContext.DisplayFamily = newValue;
            }
        }

        /// <summary>
        /// Items carry their point size as text in Tag. It is parsed and compared with a 1E-14
        /// tolerance, so Tag "12" matches DisplaySize 12.0. Unparseable tags are skipped. The loop
        /// does not stop at a match, so with duplicate sizes the last matching item is selected;
        /// with no match the selection is left unchanged.
        /// </summary>
        private void FontSize_NewDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(((sender as RadRibbonComboBox)?.DataContext is MultiChangeFontSizeCommand dataContext))) { return; }

            RadRibbonComboBox control = (RadRibbonComboBox)sender;

            if (!dataContext.DisplaySize.HasValue)
            {
                control.SelectedIndex = -1;
                return;
            }

            var items = control.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (double.TryParse((items[i] as RadRibbonComboBoxItem)?.Tag.ToString(), out var size))
                {
                    if (size.IsEqualWithinTolerance(dataContext.DisplaySize.Value, 1E-14))
                    {
                        control.SelectedIndex = i;
                    }
                }
            }


        }

        /// <summary>
        /// Reads the size from the selected item's Tag rather than its displayed content. A missing
        /// or unparseable Tag leaves DisplaySize unchanged.
        /// </summary>
        private void FontSize_MultiSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(((sender as FrameworkElement)?.DataContext is MultiChangeFontSizeCommand dataContext))) { return; }

            if (double.TryParse(((sender as RadRibbonComboBox)?.SelectedItem as RadRibbonComboBoxItem)?.Tag?.ToString(), out var newValue))
            {
                dataContext.DisplaySize = newValue;
            }
        }

        /// <summary>
        /// Each alignment button runs this for itself. A button is checked only when the command's
        /// alignment matches its name (LeftAlign, CenterAlign, RightAlign or JustifyAlign); in
        /// every other case, including a null alignment, it is unchecked. With Center, for example,
        /// only CenterAlign ends up checked.
        /// </summary>
        private void TextAlignButton_NewDataContext(object sender, DependencyPropertyChangedEventArgs e)
        {
            RadRibbonToggleButton button = sender as RadRibbonToggleButton;
            if (!(((FrameworkElement)button)?.DataContext is MultiChangeTextAlignmentCommand dataContext)) { return; }

            if (dataContext.DisplayAlignment != null)
            {
                switch (dataContext.DisplayAlignment.Value)
                {
                    case RadTextAlignment.Left:
                        if (button.Name == "LeftAlign")
                        {
                            button.IsChecked = true;
                            return;
                        }

                        break;

                    case RadTextAlignment.Center:
                        if (button.Name == "CenterAlign")
                        {
                            button.IsChecked = true;
                            return;
                        }

                        break;

                    case RadTextAlignment.Right:
                        if (button.Name == "RightAlign")
                        {
                            button.IsChecked = true;
                            return;
                        }

                        break;

                    case RadTextAlignment.Justified:
                        if (button.Name == "JustifyAlign")
                        {
                            button.IsChecked = true;
                            return;
                        }

                        break;
                }
            }

            button.IsChecked = false;
        }

        /// <summary>
        /// Parses the button's CommandParameter into an alignment. On success the command takes
        /// that alignment and the other three buttons are unchecked, so the buttons behave as a
        /// radio group. If parsing fails, the alignment is cleared to null.
        /// </summary>
        private void TextAlign_MultiChecked(object sender, RoutedEventArgs e)
        {
            if (!(((sender as FrameworkElement)?.DataContext is MultiChangeTextAlignmentCommand dataContext))) { return; }

            if (ChangeTextAlignmentCommand.TryConvertCommandParameter((sender as RadRibbonToggleButton)?.CommandParameter, out var align))
            {
                dataContext.DisplayAlignment = align;
                SetStateForTextAlignmentButtons(align);

            } else
            {
                dataContext.DisplayAlignment = null;
            }


        }
        /// <summary>
        /// Buttons are looked up by name in the ribbon template, and any that is not found is
        /// skipped. The button matching the alignment is left untouched because the user has just
        /// checked it.
        /// </summary>
        private void SetStateForTextAlignmentButtons(RadTextAlignment alignment)
        {
            RadRibbonToggleButton LeftAlignButton = TextRibbon.Template.FindName("LeftAlign", TextRibbon) as RadRibbonToggleButton;
            RadRibbonToggleButton CenterAlignButton = TextRibbon.Template.FindName("CenterAlign", TextRibbon) as RadRibbonToggleButton;
            RadRibbonToggleButton RightAlignButton = TextRibbon.Template.FindName("RightAlign", TextRibbon) as RadRibbonToggleButton;
            RadRibbonToggleButton JustifyAlignButton = TextRibbon.Template.FindName("JustifyAlign", TextRibbon) as RadRibbonToggleButton;

            if (LeftAlignButton != null && alignment != RadTextAlignment.Left)
            {
                LeftAlignButton.IsChecked = false;
            }

            if (CenterAlignButton != null && alignment != RadTextAlignment.Center)
            {
                CenterAlignButton.IsChecked = false;
            }

            if (RightAlignButton != null && alignment != RadTextAlignment.Right)
            {
                RightAlignButton.IsChecked = false;
            }

            if (JustifyAlignButton != null && alignment != RadTextAlignment.Justified)
            {
                JustifyAlignButton.IsChecked = false;
            }
        }
    }
}
