/*
 * Builds every view from a view model that it finds by naming convention: the view's own type name
 * plus "Model" is looked up in a static map of view model types, and the match is resolved from
 * the IoC container and set as DataContext. The map is filled once, in the static constructor,
 * before any view is built. When the view model implements IViewStateAware, the view calls its
 * Load method with the nearest GarsaliaWindow whenever the view is loaded. It calls Unload on
 * unloading, but only when the view is no longer inside a RadPaneGroup. In design mode none of
 * this runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GARSALIA.Core;
using Prism.Events;
using Telerik.Windows.Controls;
using UI.WpfCore.Base;
using UI.WpfCore.WindowSupport;
using Telerik.Windows;
using UI.WpfCore.CoreLogic;
using System.Linq;
using System.Windows.Media;

namespace UI.WpfCore.Base
{
    using Injection;
    using Interfaces;
    using Interfaces.UI;
    using GARSALIA.Logging;
    using System.Windows.Threading;
    using UI.BusinessLogic.Helpers;

    /// <summary>
    ///     Basic interface for any view that requests arguments from the router and Load() or Unload()
    /// </summary>
    public abstract class GarsaliaViewBase : UserControl
    {
        /// <summary>
        /// Maps each type name to its view model type. It is shared by all views and is read only
        /// after the static constructor has filled it.
        /// </summary>
        private static readonly Dictionary<string, Type> _types;


        static GarsaliaViewBase()
        {
            try
            {
                _types = ReflectionHelper.GetAllViewModelBaseTypes();
            }
            catch
            {
                // If the reflection scan throws, the map is left empty. Every later view
                // construction outside design mode then fails at the throw below.
                _types = new Dictionary<string, Type>();
            }
        }

        protected GarsaliaViewBase()
        {
            var typeName = this.GetType().Name;
            // For example, a view class named OrdersView looks up "OrdersViewModel". The namespace
            // plays no part in the lookup.
            var vmName = $"{typeName}Model";

            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Type vmType = null;
                if (_types.ContainsKey(vmName))
                {
                    vmType = _types[vmName];
                }

                if (vmType != null)
                {
                    // The container's instance becomes the DataContext. This code does not show
                    // whether it is shared or a new instance each time.
                    DataContext = IoC.Current.Container.GetInstance(vmType);
                }
                else if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) == false)
                {
                    var msg = $"Unable to get instance of viewmodel '{vmName}'.";
                    LogItFactory.Instance.GetLogger(nameof(GarsaliaViewBase)).Error(msg);
                    // A missing view model is logged and then thrown, which stops the view from
                    // being constructed at all.
                    throw new InvalidOperationException(msg);
                }

                // The view model is captured once here. A DataContext set later does not change
                // which object the Loaded and Unloaded handlers call.
                var vm = DataContext as IViewStateAware;

                if (vm != null)
                {
                    // The nearest GarsaliaWindow ancestor is passed. It is null when the view has
                    // none.
                    Loaded += (s, e) => vm.Load(this.FindAncestor<GarsaliaWindow>());

                    Unloaded += (s, e) =>
                    {
                        // Unload is skipped while a RadPaneGroup is still an ancestor after
                        // unloading. Only a view with no such ancestor releases its view model.
                        if (this.FindAncestor<RadPaneGroup>() == null)
                        {
                            vm.Unload();
                        }
                    };
                }
            }
        }
    }
}
