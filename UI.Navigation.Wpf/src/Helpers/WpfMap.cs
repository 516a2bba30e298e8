/*
 * Builds a WPF layout of Expanders and templated ContentPresenters from a ContainerMap, and can
 * merge a newly built map into an existing one so that the existing on-screen elements are reused.
 * Initialize creates a root section with its own Grid, then CreateMapLayer orders properties and
 * containers by their Order value and adds them row by row; each section recurses back into
 * CreateMapLayer for its own contents. Merge walks two section trees in parallel, matching
 * children with SimilarTo, removing unmatched ones here, re-parenting unmatched sections from the
 * other map and overwriting matched ones. Render moves the root grid's children into a host Grid
 * and adopts that Grid as the root. Log lines are buffered only while logging is on and are
 * flushed to the debug log by Merge and Render.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;

namespace UI.Navigation.Wpf.Helpers
{
	public class WpfMap
	{
		/// <summary>
		/// Shared contract for sections and properties, so MergeSection can match children of
		/// either kind (SimilarTo) and make a matched child take over its counterpart's state
		/// (Overwrite).
		/// </summary>
		internal interface ISimilarity
		{
			bool SimilarTo(object other);
			void Overwrite(object other);
		}

		/// <summary>
		/// One node of the layout tree: either the root, which owns a plain Grid, or a wrapper
		/// around an Expander whose content Grid holds the node's child rows.
		/// </summary>
		internal class WpfMapSection : ISimilarity
		{
			private WpfMap _wpfMap;
			/// <summary>
			/// Non-null only for a section built with root: true; it is the fallback grid for
			/// ExpanderGrid and ParentGrid.
			/// </summary>
			private Grid _rootGrid;
			private Action<string> _logger;

			public WpfMapSection(WpfMap map, Action<string> l, bool root = false)
			{
				_logger = l;
				_wpfMap = map;
				Children = new List<ISimilarity>();
				if (root)
				{
					_rootGrid = new Grid();
				}
			}

			public Expander Expander { get; private set; }
			public int IndexInParent { get; set; }

			public Grid ExpanderGrid
			{
				// For a section without an Expander this yields the root grid, or null for a
				// non-root section.
				get { return (Expander?.Content as Grid) ?? ((Expander?.Content as ContentPresenter)?.Content as Grid) ?? _rootGrid; }
				set
				{
					// Only a root section accepts a new grid; for any other section the assignment
					// is ignored. Render relies on this to switch the root to the host grid.
					if (_rootGrid != null)
					{
						_rootGrid = value;
					}
				}
			}

			public ContainerDisplay Container => Expander?.DataContext as ContainerDisplay;
			public WpfMapSection Parent { get; set; }

			/// <summary>
			/// The Grid that holds this section's Expander; the root section, which has no Parent,
			/// falls back to its own grid.
			/// </summary>
			private Grid ParentGrid => Parent?.ExpanderGrid ?? _rootGrid;

			public List<ISimilarity> Children { get; }

			/// <summary>
			/// Moves a section built by another WpfMap into this map under newParent, rebinding its
			/// map and logger to the new map.
			/// </summary>
			public void ChangeParent(WpfMap map, WpfMapSection newParent)
			{
				var prevMap = _wpfMap;
				_wpfMap = map;
				_logger = _wpfMap.Log;

				// If the container was a root of the previous map, any shallow-similar root here
				// is replaced by it, so MapRoots holds the incoming instance.
				if (prevMap.MapRoots.Contains(Container))
				{
					var prevRoot = _wpfMap.MapRoots.FirstOrDefault(r => r.SimilarTo(Container, shallow: true));
					if (prevRoot != null) _wpfMap.MapRoots.Remove(prevRoot);
					_wpfMap.MapRoots.Add(Container);
				}
				var parentGrid = newParent.ExpanderGrid;

				// Read before Parent is reassigned below, because ParentGrid is derived from
				// Parent and would otherwise return the new grid.
				var thisGrid = ParentGrid;

				Parent = newParent;
				var expander = Expander;
				thisGrid.Children.Remove(Expander);
				// Adds Auto rows until row IndexInParent exists; for example, an index of 3 in a
				// grid with 1 row adds 3 rows, giving 4.
				while (parentGrid.RowDefinitions.Count < IndexInParent + 1)
					parentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				AddChild(parentGrid, expander);

				Grid.SetRow(expander, IndexInParent);

				newParent.Children.Add(this);

				_logger(new string('\t', _tab) + $"ADDED Section: '{Container.HeaderString}' in row {IndexInParent}");
			}

			/// <summary>
			/// Accepts a PropertyDisplay, which gets a templated presenter, or a ready
			/// ContentPresenter such as a composite group. It returns false for anything else or
			/// when no template is found, which tells CreateMapLayer to try the value as a section
			/// instead.
			/// </summary>
			public bool AddProperty(object value)
			{
				//this is a PropertyDisplay. We need a ContentPresenter.
				var prop = value as PropertyDisplay;
				var presenter = value as ContentPresenter;
				if (prop != null || presenter != null)
				{
					if (prop != null)
					{
						presenter = PresenterForProperty(prop);
					}

					if (presenter == null) return false;

					// The row index is the grid's current child count, so items land in
					// consecutive rows in the order they are added.
					var idx = (ExpanderGrid ?? ParentGrid).Children.Count;
					AddProperty(new WpfMapProperty(presenter, prop, idx, _logger));
					return true;
				}
				return false;
			}

			/// <summary>
			/// Ignores duplicates. Otherwise it detaches the presenter from whatever Grid holds it,
			/// which during a merge is the other map's grid, before inserting it, since a WPF
			/// element can have only one parent panel.
			/// </summary>
			public void AddProperty(WpfMapProperty prop)
			{
				if (prop == null || Children.Contains(prop)) return;
				prop.ParentGrid?.Children.Remove(prop.Presenter);
				var presenter = prop.Presenter;

				var grid = ExpanderGrid ?? ParentGrid;
				while (grid.RowDefinitions.Count < prop.IndexInParent + 1)
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				AddChild(grid, presenter);

				Grid.SetRow(presenter, prop.IndexInParent);
				_logger(new string('\t', _tab) + string.Format("ADDED Property: '{0}' in row {1}", prop?.Property?.Property.Name ?? (presenter?.DataContext ?? presenter?.Content), prop.IndexInParent));
				Children.Add(prop);
			}

			/// <summary>
			/// When the given instance is not a direct child, the first similar child is removed
			/// instead; this is how MergeSection removes entries by value.
			/// </summary>
			public bool RemoveProperty(WpfMapProperty prop)
			{
				if (prop == null) return false;
				if (!Children.Contains(prop))
					prop = Children.OfType<WpfMapProperty>().FirstOrDefault(c => c.SimilarTo(prop));
				Children.Remove(prop);
				prop.ParentGrid?.Children.Remove(prop.Presenter);

				_logger(new string('\t', _tab) + string.Format("REMOVED Property: '{0}' in row {1}", prop?.Property?.Property.Name ?? (prop?.Presenter?.DataContext ?? prop?.Presenter.Content), prop.IndexInParent));
				return true;
			}

			/// <summary>
			/// Containers whose group is None or whose definition sets NoExpander get no Expander
			/// of their own. Their properties and children are laid straight into this section's
			/// grid, and the section itself is not added to Children.
			/// </summary>
			private void AddSection(WpfMapSection section)
			{
				if (section.Container.Definition.Self == BusinessLogic.Mapping.Group.None || section.Container.Definition.NoExpander)
				{
					//no definition; don't make new expander; just move this container up one.
					_logger(new string('\t', _tab) + $"--- ADDED Expander: {section.Container.Definition.Self} ---");
					section.Expander = null;
					_tab++;
					_wpfMap.CreateMapLayer(this, section.Container.Properties, section.Container.Children);
					_tab--;
					return;
				}

				var expander = section.Expander;

				//this row is for ourselves, not our children!
				var grid = ExpanderGrid ?? ParentGrid;
				if (section.Expander.Parent is Grid pGrid) pGrid.Children.Remove(section.Expander);
				while (grid.RowDefinitions.Count < section.IndexInParent + 1)
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				AddChild(grid, expander);

				Grid.SetRow(expander, section.IndexInParent);

				// This fresh Grid becomes the child section's ExpanderGrid, so the recursive
				// CreateMapLayer below fills it.
				var childGrid = new Grid();

				expander.Content = childGrid;

				Children.Add(section);

				_logger(new string('\t', _tab) + $"--- ADDED Expander: {section.Container.Definition.Self} in row {section.IndexInParent} ---");
				_tab++;
				_wpfMap.CreateMapLayer(section, section.Container.Properties, section.Container.Children);
				_tab--;
			}

			/// <summary>
			/// Style resolution: the container's preferred style resource is used if it exists.
			/// Otherwise the nested default style is applied, but only to containers that are not
			/// map roots, so roots keep the plain Expander style. padBottom adds a 2.5 top margin.
			/// </summary>
			public void AddSection([NotNull] ContainerDisplay container, bool padBottom)
			{
				var defaultStyle = Application.Current?.TryFindResource("NestedYellowLineExpander") as Style;
				var expander = new Expander();
				expander.DataContext = container;
				if (padBottom)
				{
					expander.Margin = new Thickness(0, 2.5, 0, 0);
				}

				var prefStyle = container.PreferedStyle;
				// When PreferedStyle is null, a fixed literal key is looked up instead, so
				// TryFindResource is never given a null key.
				var style = Application.Current?.TryFindResource(prefStyle ?? "ain't none") as Style;
				if (style == null)
				{
					if (_wpfMap.MapRoots?.Contains(container) == false)
					{
						expander.Style = defaultStyle;
					}
				}
				else
				{
					expander.Style = style;
				}


				// The index is taken from the child count before the new Expander is added, so it
				// names the next free row.
				var section = new WpfMapSection(_wpfMap, _logger)
				{
					Expander = expander,
					Parent = this,
					IndexInParent = (ExpanderGrid ?? ParentGrid).Children.Count
				};

				AddSection(section);
			}

			/// <summary>
			/// Uses the same similar-child fallback as RemoveProperty and also drops the section's
			/// container from MapRoots.
			/// </summary>
			public bool RemoveSection(WpfMapSection section)
			{
				if (section == null) return false;
				if (!Children.Contains(section))
					section = Children.OfType<WpfMapSection>().FirstOrDefault(c => c.SimilarTo(section));
				Children.Remove(section);
				(section.Expander.Parent as Grid)?.Children.Remove(section.Expander);
				_wpfMap.MapRoots.Remove(section.Container);

				_logger(new string('\t', _tab) + $"--- REMOVED Expander: {section.Container.Definition.Self} in row {section.IndexInParent} ---");
				return true;
			}

			/// <summary>
			/// Keeps this Expander instance but takes over the other section's row, index,
			/// DataContext and margin, so the visible control survives a merge. It throws when
			/// either Expander is null.
			/// </summary>
			public void Overwrite(object other)
			{
				if (!(other is WpfMapSection section)) return;
				if (Expander == null || section?.Expander == null)
					throw new ArgumentOutOfRangeException("section", "Expander must not be null!");
				var grid = ParentGrid;
				while (grid.RowDefinitions.Count < section.IndexInParent + 1)
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				if (ParentGrid != _rootGrid)
				{
					var expParentGrid = Expander.Parent as Grid;
					while (expParentGrid.RowDefinitions.Count < IndexInParent)
						expParentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}
				Grid.SetRow(Expander, Grid.GetRow(section.Expander));

				var previdx = IndexInParent;
				IndexInParent = section.IndexInParent;
				// Container is still read through the old DataContext here, so it is this
				// section's existing container that is added.
				if (section._wpfMap.MapRoots.Contains(section.Container))
				{
					_wpfMap.MapRoots.Add(Container);
				}
				var ddcontext = section.Expander.DataContext;

				// Container is derived from the Expander's DataContext, so after this swap the
				// section reports the other map's container.
				Expander.DataContext = ddcontext;
				Expander.Margin = section.Expander.Margin;

				_logger($"{new string('\t', _tab)} --- OVERWROTE {Container.HeaderString ?? Container.Definition.Self.ToString()} expander; prevIndex = {previdx}; newIndex = {IndexInParent} ---");
			}

			public bool SimilarTo(object other)
			{
				var sect = other as WpfMapSection;
				// Containers are compared deeply, and both sections must currently have a parent
				// grid, so detached sections never match.
				return sect != null && Container.SimilarTo(sect.Container, shallow: false) && ParentGrid != null && sect.ParentGrid != null;
			}

			/// <summary>
			/// The template key is the attribute's PreferedTemplate or is built from the type name
			/// with its generic arity removed; for example, List`1 gives
			/// "InstanceListPropertyTemplate". Under unit tests an empty DataTemplate is used
			/// without any resource lookup.
			/// </summary>
			private ContentPresenter PresenterForProperty(PropertyDisplay prop)
			{
				var container = new ContentPresenter();

				string preferedTemplate;
				if (prop.Attribute.PreferedTemplate != null)
				{
					preferedTemplate = prop.Attribute.PreferedTemplate;
				}
				else
				{
					preferedTemplate = "Instance" + prop.Property.PropertyType.Name.Split('`').First() + "PropertyTemplate";
				}

				DataTemplate template = new DataTemplate();
				if (!Globals.InUnitTest)
				{
					template = Application.Current.TryFindResource(preferedTemplate) as DataTemplate;

					if (template == null)
					{
						_logger($"No template found for {prop.Property.Name} with preferred template {prop.Attribute.PreferedTemplate}");
						return null;
					}
				}
				container.Content = prop.PreparedDataContext;
				// Keeps Content in step with later PreparedDataContext changes; BeginInvoke queues
				// each update on the presenter's dispatcher.
				prop.OnPreparedDataContextChanged(() =>
				{
					container.Dispatcher.BeginInvoke(new Action(() => { container.Content = prop.PreparedDataContext; }));
				});
				container.ContentTemplate = template;

				return container;
			}
		}

		/// <summary>
		/// Pairs a presenter with its PropertyDisplay and its target row; Property is null for
		/// composite Expando groups.
		/// </summary>
		internal class WpfMapProperty : ISimilarity
		{
			private Action<string> _logger;

			public WpfMapProperty(ContentPresenter presenter, PropertyDisplay prop, int idx, Action<string> logger)
			{
				_logger = logger;
				Presenter = presenter;
				Property = prop;
				IndexInParent = idx;
			}

			public ContentPresenter Presenter { get; private set; }

			public bool IsExpando => Presenter?.Content is ExpandoObject;

			public PropertyDisplay Property { get; private set; }

			public int IndexInParent { get; private set; }

			public Grid ParentGrid => Presenter?.Parent as Grid;

			/// <summary>
			/// Swaps in the other property's presenter: it removes its own presenter from the grid,
			/// detaches the other one from its grid and adds it here at the other's row. Comparing
			/// an instance with itself does nothing.
			/// </summary>
			public void Overwrite(object other)
			{
				if (!(other is WpfMapProperty prop) || this == other) return;
				if (prop.Presenter == null)
					throw new ArgumentOutOfRangeException("other", "Presenter is null!!");

				var grid = ParentGrid;
				while (grid.RowDefinitions.Count < prop.IndexInParent + 1)
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				Grid.SetRow(Presenter, prop.IndexInParent);
				grid.Children.Remove(Presenter);
				Presenter = prop.Presenter;
				(prop.Presenter.Parent as Grid)?.Children.Remove(prop.Presenter);
				AddChild(grid, Presenter);

				Property = prop.Property;
				var previdx = IndexInParent;
				IndexInParent = prop.IndexInParent;
				Grid.SetRow(Presenter, prop.IndexInParent);

				_logger($"{new string('\t', _tab)} OVERWROTE Property '{Property?.Property?.Name ?? "composite"}' - {Property?.Value ?? "expando"}; prevIndex = {previdx}; newIndex = {IndexInParent}");
			}

			public bool SimilarTo(object other)
			{
				var prop = other as WpfMapProperty;
				// Both must be attached and of the same Expando kind. A null Property on this side
				// counts as similar; the template's DataType strings and the content types must
				// also be equal.
				if (prop != null && IsExpando == prop.IsExpando && ParentGrid != null && prop.ParentGrid != null)
				{
					if (Property?.SimilarTo(prop.Property) ?? true)
						if ((Presenter.ContentTemplate.DataTemplateKey as DataTemplateKey)?.DataType.ToString() == (prop.Presenter.ContentTemplate.DataTemplateKey as DataTemplateKey)?.DataType.ToString())
							return Presenter.Content?.GetType() == prop.Presenter.Content?.GetType();
				}
				return false;
			}
		}

		/// <summary>
		/// Indentation depth for log lines. Because it is static it is shared by every map; Merge
		/// and Render reset it to 0.
		/// </summary>
		private static int _tab;
		private readonly ILogIt logger = LogItFactory.Instance.GetLogger("WpfMap");
		/// <summary>
		/// Log only buffers messages when this is true; Merge forces it on.
		/// </summary>
		private bool _log;
		private readonly List<string> _messages = new List<string>();

		/// <summary>
		/// Key in each composite ExpandoObject that holds the list of PropertyDisplays grouped into
		/// it.
		/// </summary>
		private const string CompositeProperties = "CompositePropertiesInExpando";

		/// <summary>
		/// Top-level containers; this set decides whether the nested default style applies, and
		/// Merge keeps it in step with the other map.
		/// </summary>
		public HashSet<ContainerDisplay> MapRoots { get; private set; }

		/// <summary>
		/// Must run before Merge or Render, since it creates Root and MapRoots. Root-level
		/// properties may be null, which yields none.
		/// </summary>
		public void Initialize(ContainerMap map, bool log = false)
		{
			_log = log;
			Root = new WpfMapSection(this, Log, root: true);
			MapRoots = new HashSet<ContainerDisplay>(map.Roots);
			CreateMapLayer(Root, map.RootContainerWithNoGroup?.Properties, map.Roots);
		}

		internal WpfMapSection Root { get; set; }

		private void Log(string message)
		{
			if (!_log) return;
			_messages.Add(message);
		}

		/// <summary>
		/// Properties and containers share one SortedList keyed by Order, so items are placed in
		/// ascending order. Within one Order, composite groups come first, then single properties,
		/// then containers. Each value is tried as a property first, then as a renderable section.
		/// </summary>
		private void CreateMapLayer(WpfMapSection parent, IList<PropertyDisplay> properties, IEnumerable<ContainerDisplay> containers)
		{
			var allObjects = CreateDynamicBindables(properties);
			bool containersAdded;

			foreach (var container in containers)
			{
				if (allObjects.ContainsKey(container.Definition.Order))
					allObjects[container.Definition.Order].Add(container);
				else
					allObjects.Add(container.Definition.Order, new List<object> { container });
			}


			// Tracks whether a property was placed last. A section gets the top margin only when a
			// property precedes it; for example, property, section A, section B pads A but not B.
			containersAdded = allObjects.Count > 0 && allObjects.First().Value.FirstOrDefault() is PropertyDisplay;

			foreach (var grp in allObjects)
			{
				foreach (var val in grp.Value)
				{
					if (!parent.AddProperty(val))
					{
						if (val is ContainerDisplay cd && cd.ShouldRender)
						{
							parent.AddSection(cd, padBottom: containersAdded);
							containersAdded = false;
						}
						else
						{
							logger.Debug("Doing nothing with " + val.GetType().Name + ".");
						}
					}
					else
					{
						containersAdded = true;
					}
				}
			}
		}

		private SortedList<int, List<object>> CreateDynamicBindables(IList<PropertyDisplay> properties)
		{
			// Copies the list so that grouped properties can be removed from it without touching
			// the caller's list.
			if (properties == null) return new SortedList<int, List<object>>();

			var props = properties.ToList();

			var allObjects = new SortedList<int, List<object>>();

			// Groups properties that share a non-blank CompositeGroupTemplate; each group takes
			// its Order from its first member's attribute, or 0 if absent.
			var compositeGrp =
					props.Where(p => !string.IsNullOrWhiteSpace(p.CompositeGroupTemplate))
							 .GroupBy(p => p.CompositeGroupTemplate)
							 .Select(propGroups => new { first = propGroups.FirstOrDefault()?.CompositeGroupTemplate, propGroups })
							 .Where(a => a.first != null && a.propGroups.All(pg => pg.CompositeGroupTemplate == a.first))
							 .Select(a => new { propGroups = a, order = a.propGroups.FirstOrDefault()?.Attribute.Order })
							 .Select(a => new WpfContainerMapRenderer.PropertyDetails
							 {
								 Template = a.propGroups.propGroups.Key,
								 Properties = a.propGroups.propGroups,
								 Order = a.order ?? 0
							 });

			// Grouped properties are removed from props in here, so the loop below adds each
			// remaining property once on its own.
			AddCompositeProperties(compositeGrp, props, allObjects);

			foreach (var prop in props)
			{
				if (allObjects.ContainsKey(prop.Attribute.Order))
					allObjects[prop.Attribute.Order].Add(prop);
				else
					allObjects.Add(prop.Attribute.Order, new List<object> { prop });
			}
			return allObjects;
		}

		/// <summary>
		/// Each group becomes an ExpandoObject keyed by property name and holding
		/// PreparedDataContext, which is kept current through change callbacks. Members are removed
		/// from allProps before the template lookup, so a group whose template is missing is
		/// skipped and none of its members are shown.
		/// </summary>
		private void AddCompositeProperties(IEnumerable<WpfContainerMapRenderer.PropertyDetails> groupProps,
														 List<PropertyDisplay> allProps,
														 SortedList<int, List<object>> objects)
		{
			foreach (var cgp in groupProps)
			{
				IDictionary<string, object> group = new ExpandoObject();

				var prop = cgp.Properties.First();
				var preferedTemplate = prop.CompositeGroupTemplate ?? prop.Attribute.PreferedTemplate;

				foreach (var property in cgp.Properties)
				{
					allProps.Remove(property);
					group[property.Property.Name] = property.PreparedDataContext;
					property.OnPreparedDataContextChanged(() =>
					{
						// ReSharper disable once AccessToModifiedClosure
						group[property.Property.Name] = property.PreparedDataContext;
					});
				}
				group[CompositeProperties] = cgp.Properties;

				var container = new ContentPresenter();

				var template = new DataTemplate();
				if (!Globals.InUnitTest)
				{
					template = Application.Current.TryFindResource(preferedTemplate) as DataTemplate;

					if (template == null)
					{
						logger.Error($"No template found for {prop.Property.Name} with preferred template {preferedTemplate}");
						continue;
					}
				}

				container.Content = group;
				container.ContentTemplate = template;

				if (objects.ContainsKey(cgp.Order))
					objects[cgp.Order].Add(container);
				else
					objects.Add(cgp.Order, new List<object> { container });
			}
		}


		/// <summary>
		/// Folds another map into this one, reusing this map's elements wherever children match.
		/// Logging is forced on and the buffer is flushed to the debug log at the end.
		/// </summary>
		public void Merge(WpfMap wpfMap)
		{
			_tab = 0;
			_log = true;
			Log("--- BEGIN MERGE ---");


			MergeSection(Root, wpfMap.Root, wpfMap.MapRoots);

			Log("--- END MERGE ---");
			_messages.ForEach(m => logger.Debug(m));
			_messages.Clear();
		}

		/// <summary>
		/// Steps run in this order: overwrite this Expander, match children, remove unmatched local
		/// ones, adopt unmatched foreign sections, recurse into matched sections, reconcile roots,
		/// then add and overwrite properties.
		/// </summary>
		private void MergeSection(WpfMapSection here, WpfMapSection there, HashSet<ContainerDisplay> otherMapRoots)
		{
			if (here.Expander != null)
			{
				here.Overwrite(there);
			}

			// Each match is removed from this copy as the query runs, so each local child pairs
			// with at most one foreign child; two mutually similar pairs match in order, first
			// with first.
			var hereChildren = here.Children.ToList();
			//match children.
			var similarChildren = there.Children.Select(c => new { match = hereChildren.FirstOrDefault(r => r.SimilarTo(c)), c })
															.Where(a => a.match != null)
															.Select(a => new { removed = hereChildren.Remove(a.match), value = a })
															.Select(a => new { This = a.value.match, Other = a.value.c })
															.ToList();

			var added = there.Children.Except(similarChildren.Select(s => s.Other)).ToList();
			var removed = here.Children.Except(similarChildren.Select(s => s.This)).ToList();

			foreach (var prop in removed.OfType<WpfMapProperty>())
				here.RemoveProperty(prop);
			foreach (var sec in removed.OfType<WpfMapSection>())
				here.RemoveSection(sec);

			foreach (var sec in added.OfType<WpfMapSection>())
			{
				sec.ChangeParent(this, here);
			}

			foreach (var sec in similarChildren.Where(s => s.Other is WpfMapSection))
			{
				var thisSect = (WpfMapSection)sec.This;
				var otherSect = (WpfMapSection)sec.Other;

				_tab++;
				MergeSection(thisSect, otherSect, otherMapRoots);
				_tab--;
			}

			// Adds foreign roots that have no shallow match here, then drops local roots with no
			// match there; this repeats at every level of the recursion.
			foreach (var root in otherMapRoots)
			{
				if (!MapRoots.Any(r => r.SimilarTo(root, shallow: true)))
				{
					MapRoots.Add(root);
				}
			}
			foreach (var mapRoot in MapRoots.ToList())
			{
				if (!otherMapRoots.Any(r => r.SimilarTo(mapRoot, shallow: true)))
				{
					MapRoots.Remove(mapRoot);
				}
			}

			foreach (var prop in added.OfType<WpfMapProperty>())
				here.AddProperty(prop);

			foreach (var prop in similarChildren.Where(s => s.Other is WpfMapProperty))
			{
				prop.This.Overwrite(prop.Other);
			}
		}

		/// <summary>
		/// Returns early if already rendered into this grid. Children are removed from the old grid
		/// before they are added, and their Grid.Row values move with them; afterwards the host
		/// grid becomes the root grid, so later merges edit it directly.
		/// </summary>
		public void Render(Grid parentGrid)
		{
			if (Root.ExpanderGrid == parentGrid) return;
			_tab = 0;
			parentGrid.Children.Clear();
			parentGrid.RowDefinitions.Clear();
			var grid = Root.ExpanderGrid;
			for (var i = 0; i < grid.RowDefinitions.Count; i++)
				parentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			foreach (var child in grid.Children.Cast<UIElement>().ToList())
			{
				grid.Children.Remove(child);
				AddChild(parentGrid, child);
			}

			Root.ExpanderGrid = parentGrid;

			_messages.ForEach(m => logger.Debug(m));
			_messages.Clear();
		}

		private static void AddChild(Grid grid, UIElement child)
		{
			grid.Children.Add(child);
		}

		/// <summary>
		/// After Render, the root grid is the host grid, so this empties the host.
		/// </summary>
		public void Disconnect()
		{
			Root.ExpanderGrid?.Children.Clear();
			Root.ExpanderGrid?.RowDefinitions.Clear();
		}
	}
}
