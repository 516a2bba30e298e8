/*
 * Adds a column-visibility context menu to a Telerik RadGridView through the attached IsEnabled
 * property. Setting it to true on a grid creates an instance holding that grid and attaches a
 * RadContextMenu to it. Each time that menu opens over a header cell, its Opened handler rebuilds
 * one checkable item per column; opened anywhere else, the menu closes at once.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Data;

namespace UI.WpfCore.UIElements
{
    public class CriteriaViewHeaderMenu
    {
        private readonly RadGridView grid;

        public CriteriaViewHeaderMenu(RadGridView grid)
        {
            this.grid = grid;
        }

        public static void SetIsEnabled(DependencyObject dependencyObject, bool enabled)
        {
            dependencyObject.SetValue(IsEnabledProperty, enabled);
        }

        public static bool GetIsEnabled(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsEnabledProperty);
        }

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(CriteriaViewHeaderMenu),
            new PropertyMetadata(OnIsEnabledPropertyChanged));

        /// <summary>
        /// Setting false, or setting the property on anything other than a grid, does nothing, and
        /// a menu attached earlier stays in place; each change to true attaches a fresh menu in
        /// place of the previous one.
        /// </summary>
        private static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            RadGridView gridView = dependencyObject as RadGridView;
            if (gridView != null && (bool)e.NewValue)
            {
                CriteriaViewHeaderMenu menu = new CriteriaViewHeaderMenu(gridView);
                menu.Attach();
            }
        }

        private void Attach()
        {
            if (grid != null)
            {
                RadContextMenu menu = new RadContextMenu();
                // Copies the grid's Telerik theme so the menu matches it.
                StyleManager.SetTheme(menu, StyleManager.GetTheme(grid));
                menu.Opened += OnMenuOpened;
                RadContextMenu.SetContextMenu(grid, menu);
            }
        }

        private void OnMenuOpened(object sender, RoutedEventArgs e)
        {
            RadContextMenu menu = (RadContextMenu)sender;
            GridViewHeaderCell element = menu.GetClickedElement<GridViewHeaderCell>();
            if (element != null)
            {
                // Cleared and rebuilt on every open so the list follows columns added or removed
                // since the last open.
                menu.Items.Clear();

                foreach (var column in grid.Columns)
                {
                    // The column whose header equals "Name" is left out, so this menu cannot hide
                    // it.
                    if (!column.Header.Equals("Name"))
                    {
                        RadMenuItem menuItem = new RadMenuItem();
                        menuItem.Header = column.Header;
                        menuItem.IsCheckable = true;
                        menuItem.IsChecked = true;

                        // The two-way binding to the column's IsVisible makes unchecking an item
                        // hide its column and keeps the check mark in step; it overrides the
                        // IsChecked = true set just above.
                        Binding checkedBinding = new Binding("IsVisible");
                        checkedBinding.Mode = BindingMode.TwoWay;
                        checkedBinding.Source = column;

                        menuItem.SetBinding(RadMenuItem.IsCheckedProperty, checkedBinding);
                        menu.Items.Add(menuItem);
                    }
                }
            }
            else
            {
                menu.IsOpen = false;
            }
        }
    }
}
