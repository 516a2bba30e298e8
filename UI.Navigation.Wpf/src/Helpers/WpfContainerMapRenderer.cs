/*
 * Builds a WPF grid of property editors and nested expanders from a property map view model.
 * InitializePanel detaches the panel grid, clears it and, on the given dispatcher, hands the map's
 * roots to CreateMapLayer. CreateMapLayer merges properties, composite property groups and child
 * containers into one list sorted by order, and adds each as an auto-height row. Containers become
 * expanders whose inner grid is filled by a recursive CreateMapLayer call, or are flattened into
 * the current grid. The static dispatcher and indentation counter are shared by all calls, and
 * property change callbacks use the dispatcher stored by InitializePanel.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.BusinessLogic;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.Navigation.ViewModels;
using UI.Navigation.ViewModels.Tree;
using UI.WpfCore;

namespace UI.Navigation.Wpf.Helpers
{
	public class WpfContainerMapRenderer
	{
		static readonly ILogIt logger = LogItFactory.Instance.GetLogger("WpfContainerMapRenderer");
		/// <summary>
		/// Set by InitializePanel; property change callbacks registered in PresenterForProperty
		/// queue content updates through it.
		/// </summary>
		static Dispatcher _dispatcher;
		/// <summary>
		/// Indentation depth for debug logging only: reset to zero per build, raised around each
		/// nested layer and lowered after it.
		/// </summary>
		static int _tab = 0;

		#region ANNOTATION //methods:public
		public static async Task InitializePanel(Dispatcher dispatcher, Grid propertyPanelContent, PropertyMapViewModel viewModel)
		{
			_dispatcher = dispatcher;
			await _dispatcher.BeginInvoke(new Action(() =>
			{
				// The grid is rebuilt while detached, and the finally block puts it back at the
				// same parent index, even on the early return for an empty item list or an
				// exception.
				propertyPanelContent.RemoveFromParent(out var parent, out var index);
				try
				{
					propertyPanelContent.Children.Clear();
					propertyPanelContent.RowDefinitions.Clear();

					if (!viewModel.Items.Any())
					{
						return;
					}

					var map = viewModel.Map;

					if (map != null)
					{
						using (var timing = new TimeObserver("Creating UI for property map"))
						{
							logger.Debug($"'-- BEGIN UI Map ---\n'Root'");
							_tab = 0;
							// Root containers are passed both as the layer's containers and as the
							// roots list, so root expanders never fall back to the yellow-line
							// style.
							CreateMapLayer(ref propertyPanelContent, map.RootContainerWithNoGroup?.Properties, map.Roots, map.Roots);
							logger.Debug("'-- END UI Map ---'");
						}
					}
				}
				finally
				{
					using (var timing = new TimeObserver("Adding prop panel grid back to prop panel View"))
					{
						propertyPanelContent.AddToParent(parent, index);
					}
				}
			}
			));
		}

		/// <summary>
		/// Items sharing an order keep insertion order, so properties and composite groups come
		/// before containers with the same order. For example, a property with order 2 and a
		/// container with order 1 give the container's row first.
		/// </summary>
		public static void CreateMapLayer(ref Grid parent, IList<PropertyDisplay> properties, IEnumerable<ContainerDisplay> containers, List<ContainerDisplay> roots)
		{
			SortedList<int, List<object>> all_bindables = CreateDynamicBindables(properties);

			// Add the containers to the list of child elements/controls
			foreach (var container in containers)
			{
				if (all_bindables.ContainsKey(container.Definition.Order))
				{
					all_bindables[container.Definition.Order].Add(container);
				}
				else
				{
					all_bindables.Add(container.Definition.Order, new List<object>() { container });
				}
			}

			bool firstExpander = true;

			foreach (var container in all_bindables)
			{
				logger.Debug($"{new string('\t', _tab)}Order: {container.Key}");

				foreach (var item in container.Value)
				{
					// AddProperty takes PropertyDisplay and UIElement items; a false result means
					// the item is tried as a container. Other objects, containers with
					// ShouldRender false and properties without a template are only logged.
					if (AddProperty(ref parent, item) == false)
					{
						var expander = item as ContainerDisplay;
						if (expander != null && expander.ShouldRender)
						{
							AddExpander(ref parent, expander, firstExpander, roots);
							firstExpander = false;
							continue;
						}
					}

					logger.Debug("Doing nothing with " + item.GetType().Name + ".");
				}
			}
		}

		private static void AddExpander(ref Grid parent, ContainerDisplay container, bool padBottom, List<ContainerDisplay> roots)
		{
			logger.Debug($"{new string('\t', _tab)}Expander: {container.Definition.Self}");

			var yellowLineStyle = Application.Current?.TryFindResource("NestedYellowLineExpander") as Style;

			// Containers whose localization key contains "None", or that set NoExpander, get no
			// expander; their properties and children go into the current grid, one log indent
			// deeper.
			if (EnumHelper.GetLocalizationKey(container.Definition.Self).Contains("None") || container.Definition.NoExpander)
			{
				_tab++;
				CreateMapLayer(ref parent, container.Properties, container.Children, roots);
				_tab--;
				return;
			}

			Expander expander = new Expander();
			expander.DataContext = container;

			// With no preferred style, this fallback key is looked up. The yellow-line style
			// applies only when no Style is found and roots is non-null and lacks the container. A
			// null roots list leaves the default style.
			var style = Application.Current?.TryFindResource(container.PreferedStyle ?? "ain't none") as Style;
			if (style == null)
			{
				if (roots?.Contains(container) == false)
					expander.Style = yellowLineStyle;
			}
			else
			{
				expander.Style = style;
			}

			// Each row index equals the current child count, and a row definition is added
			// alongside. This keeps elements stacked one per row, provided the grid gets children
			// only through these helpers.
			Grid.SetRow(expander, parent.Children.Count);
			parent.Children.Add(expander);
			parent.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			Grid containerGrid = new Grid();

			expander.Content = containerGrid;

			_tab++;

			CreateMapLayer(ref containerGrid, container.Properties, container.Children, roots);

			_tab--;
		}

		private static bool AddProperty(ref Grid subGrid, object value)
		{
			var property = value as PropertyDisplay;
			var element = value as UIElement;
			if (property != null || element != null)
			{
				if (property != null)
				{
					element = PresenterForProperty(property);
				}

				if (element == null)
				{
					return false;
				}

				// Composite presenters have no PropertyDisplay, so their DataContext is logged
				// instead of a property name.
				logger.Debug($"{new string('\t', _tab)}Property: '{(property?.Property.Name ?? (element as ContentPresenter)?.DataContext)}'");
				Grid.SetRow(element, subGrid.Children.Count);
				subGrid.Children.Add(element);
				subGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
				return true;
			}

			return false;
		}

		/// <summary>
		/// Composite groups are built first and their members removed from propList, so each
		/// remaining property is keyed alone by its own order. A group is keyed by its first
		/// member's order. Example: A (order 3, template T), B (order 5, template T) and C (order
		/// 4) give key 3 holding one presenter for A and B, and key 4 holding C.
		/// </summary>
		private static SortedList<int, List<object>> CreateDynamicBindables(IList<PropertyDisplay> properties)
		{
			if (properties == null)
			{
				return new SortedList<int, List<object>>();
			}
			var propList = properties.ToList();
			SortedList<int, List<object>> results = new SortedList<int, List<object>>();

			AddCompositeProperties(propList
				.Where(p => !string.IsNullOrWhiteSpace(p.CompositeGroupTemplate))
				.GroupBy(p => p.CompositeGroupTemplate)
				// handle case where similar mutliple names exist for same group
				.Select(propGroups => new
				{
					propGroups,
					first = propGroups.FirstOrDefault()?.CompositeGroupTemplate
				})
				.Where(a => a.first != null && a.propGroups.All(pg => pg.CompositeGroupTemplate == a.first))
				.Select(a => new
				{
					propGroups = a,
					order = a.propGroups.FirstOrDefault()?.Attribute.Order
				})
				.Select(a => new PropertyDetails
				{
					Template = a.propGroups.propGroups.Key,
					Properties = a.propGroups.propGroups,
					Order = a.order.GetValueOrDefault()
				}), propList, results);

			foreach (var item in propList)
			{
				if (results.ContainsKey(item.Attribute.Order))
				{
					results[item.Attribute.Order].Add(item);
				}
				else
				{
					results.Add(item.Attribute.Order, new List<object>() { item });
				}
			}
			return results;
		}

		internal class PropertyDetails
		{
			public string Template { get; set; }
			public int Order { get; set; }
			public System.Linq.IGrouping<string, UI.BusinessLogic.Mapping.PropertyDisplay> Properties { get; set; }
		}

		private static void AddCompositeProperties(IEnumerable<PropertyDetails> groupProps, List<PropertyDisplay> allProps, SortedList<int, List<object>> objects)
		{
			foreach (var group in groupProps)
			{
				// The shared content object maps each member's property name to its prepared data
				// context. The registered callback rewrites that entry when the context changes,
				// so the template sees current values.
				IDictionary<string, object> obj = new ExpandoObject();

				var prop = group.Properties.First();
				var templateName = prop.CompositeGroupTemplate ?? prop.Attribute.PreferedTemplate;

				foreach (var prop2 in group.Properties)
				{
					// Members are removed before the template lookup. A group whose template is
					// missing is skipped at the continue, and its members are not rendered
					// individually either.
					allProps.Remove(prop2);
					obj[prop2.Property.Name] = prop2.PreparedDataContext;
					prop2.OnPreparedDataContextChanged(() => obj[prop2.Property.Name] = prop2.PreparedDataContext);
				}

				var container = new ContentPresenter();
				DataTemplate dataTemplate = new DataTemplate();

				// In unit tests, the resource lookup is skipped and the empty template is kept.
				if (!Globals.InUnitTest)
				{
					dataTemplate = Application.Current.TryFindResource(templateName) as DataTemplate;

					if (dataTemplate == null)
					{
						logger.Error("No template found for " + prop.Property.Name + " with prefered template " + templateName);
						continue;
					}
				}

				container.Content = obj;
				container.ContentTemplate = dataTemplate;

				if (objects.ContainsKey(group.Order))
				{
					objects[group.Order].Add(container);
				}
				else
				{
					objects.Add(group.Order, new List<object>() { container });
				}
			}
		}

		private static ContentPresenter PresenterForProperty(PropertyDisplay prop)
		{
			ContentPresenter container = new ContentPresenter();

			string templateName;
			if (prop.Attribute.PreferedTemplate != null)
			{
				templateName = prop.Attribute.PreferedTemplate;
			}
			else
			{
				// Generic arity is cut from the type name. For example, List`1 becomes
				// "InstanceListPropertyTemplate", and Int32 becomes
				// "InstanceInt32PropertyTemplate".
				templateName = "Instance" + prop.Property.PropertyType.Name.Split('`').First() + "PropertyTemplate";
			}

			DataTemplate dataTemplate = new DataTemplate();

			if (!Globals.InUnitTest)
			{
				dataTemplate = Application.Current.TryFindResource(templateName) as DataTemplate;
				if (dataTemplate == null)
				{
					logger.Error("No template found for " + prop.Property.Name + " with prefered template " + prop.Attribute.PreferedTemplate);
					// A null result makes AddProperty return false, and CreateMapLayer then only
					// logs the property.
					return null;
				}
			}

			container.Content = prop.PreparedDataContext;
			// Later context changes are queued on the stored dispatcher rather than assigned
			// directly.
			prop.OnPreparedDataContextChanged(() => _dispatcher.BeginInvoke(new Action(() => container.Content = prop.PreparedDataContext)));
			container.ContentTemplate = dataTemplate;

			return container;
		}

		#endregion

	}
}
