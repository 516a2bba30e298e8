/*
 * Builds a ContainerMap from data objects by reading attributes on their types and properties,
 * running the work on a thread-pool task. CreateMap pools the composite attributes of all item
 * types and passes them to FillMap, which for each item adds containers, then properties, then
 * recurses into non-null drillable property values using the same map. When more than one item is
 * mapped, properties not marked intersectable are left out. The map is cleaned up with the item
 * count after filling.
 */
using GARSALIA.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UI.BusinessLogic.Helpers;

namespace UI.BusinessLogic.Mapping
{
	public static class MapHelper
	{
		/// <summary>
		/// Used only to report containers whose parent could never be found.
		/// </summary>
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MapHelper");
		public static Task<ContainerMap> CreateMap(IEnumerable<object> dataItems)
		{
			return Task.Run(() =>
			{
				ContainerMap map = new ContainerMap();
				// An existing list is reused so the input is enumerated once; its count also sets
				// removeNonintersectable, so two items give true and a single item gives false.
				IList<object> orderedDataItems = dataItems as IList<object> ?? dataItems.ToList();
				// Yields an empty list, not null, when no type carries a composite attribute.
				var parentCompositeAttrs = orderedDataItems.SelectMany(i => i.GetType().GetCustomAttributes<CompositeAttribute>()).ToList();
				FillMap(orderedDataItems, ref map, orderedDataItems.Count > 1, parentCompositeAttrs);
				map.Cleanup(orderedDataItems.Count);
				return map;
			});
		}
		private static void FillMap(IEnumerable<Object> items, ref ContainerMap map, bool removeNonintersectable, List<CompositeAttribute> parentCompositeAttrs = null)
		{
			foreach (var item in items)
			{
				// The item's own composite attributes serve as a fallback when the pooled parent
				// list has no match for a property's group.
				var typeCompositeAttrs = item.GetType().GetCustomAttributes<CompositeAttribute>().ToList();
				//group the container, property and drillable attributes by attribute type
				var containerAttrs = ReflectionHelper.GetProperties(item)
					.Select(p => new { p, attr = p.GetCustomAttributes().FirstOrDefault(a => a is ContainerAttribute || a is PropertyAttribute || a is DrillableAttribute) })
					.Where(a => a.attr != null)
					.Select(a => new { a, attrType = a.attr.GetType() })
					.GroupBy(g => g.attrType, g => new { p = g.a.p, attr = g.a.attr })
					.Select(groupedProps => new { AttributeType = groupedProps.Key, Properties = groupedProps.ToDictionary(g => g.p, g => g.attr) })
					.ToList();

				// Each property contributes only its first Container, Property or Drillable
				// attribute, so it lands in at most one group.
				var containerPropties = containerAttrs.FirstOrDefault(p => p.AttributeType == typeof(ContainerAttribute));
				if (containerPropties != null)
				{
					//if we have the properties but we don't actually have the container defined, we will get an exception when trying to handle the properties because it can't find the container
					//Also, we can't necessarily get them in the correct order so we will use multiple passes until we have added all we can then output the rest to the log

					var pendingContainers = containerPropties.Properties.OrderBy(p => (p.Value as ContainerAttribute).Order).ToList();
					// Passes repeat while the last one placed at least one container; with A
					// depending on B ordered after it, pass one adds B, pass two adds A, pass
					// three adds none and stops.
					int count;
					do
					{
						count = pendingContainers.Count;
						// Iterates a copy so entries can be removed from pendingContainers
						// mid-loop.
						foreach (var container in pendingContainers.ToList())
						{
							if (map.AddContainer(item, container.Key, container.Value as ContainerAttribute))
							{
								pendingContainers.Remove(container);
							}
						}
					} while (count != pendingContainers.Count);
					// Whatever is left after a pass with no progress is logged instead of thrown.
					foreach (var container in pendingContainers)
					{
						logger.Error($"could not find parent container for {(container.Value as ContainerAttribute).Self}");
					}
				}

				var propProperties = containerAttrs.FirstOrDefault(p => p.AttributeType == typeof(PropertyAttribute));
				if (propProperties != null)
				{
					// Filtering and ordering use the attribute's values before any composite
					// override below is applied.
					foreach (var prop in propProperties.Properties //flatten the dictionaries to make the final process cleaner
								.Select(p => new { p, attr = p.Value as PropertyAttribute }) //pair each entry with its PropertyAttribute
								.Select(a => new { a, shouldHaveTemplate = a.attr.Composite != CompositeGroup.None }) //determine if the attribute demands a template
								.Select(a => new { a, matchedCompositeAttribute = parentCompositeAttrs?.FirstOrDefault(c => c.Group == a.a.attr.Composite) ?? typeCompositeAttrs.FirstOrDefault(i => i.Group == a.a.attr.Composite) }) //Find any composite attribute for given attribute defined on parent or on type if not defined on parent
								.Select(a => new { a, template = a.matchedCompositeAttribute?.Template })
								.Select(a => new { a, hasTemplate = a.a.a.shouldHaveTemplate && !string.IsNullOrWhiteSpace(a.template) })
								.Where(a => (!removeNonintersectable || a.a.a.a.a.attr.Intersectable) && !a.a.a.a.a.attr.Hide)
								.OrderBy(a => a.a.a.a.a.attr.Order)
								.Select(a => new { Property = a.a.a.a.a.p.Key, Attribute = a.a.a.a.a.attr, shouldHaveTemplate = a.a.a.a.shouldHaveTemplate, matchedCompositeAttribute = a.a.a.matchedCompositeAttribute }))
					{
						CompositeAttribute compAttr = prop.matchedCompositeAttribute;
						if (prop.shouldHaveTemplate)
						{
							// With no matching composite, a template-less one is built from the
							// property's own group, order and intersectability.
							if (string.IsNullOrWhiteSpace(compAttr?.Template) && compAttr == null)
							{
								compAttr = new CompositeAttribute(prop.Attribute.Composite, null, prop.Attribute.Order, prop.Attribute.Intersectable);
							}
						}

						if (compAttr != null)
						{
							// The composite's order and intersectability overwrite the property's
							// attribute, which is why intersectability is checked again below.
							prop.Attribute.Order = compAttr.Order;
							prop.Attribute.Intersectable = compAttr.Intersectable;
						}
						if (!removeNonintersectable || prop.Attribute.Intersectable)
						{
							map.AddProperty(item, prop.Property, prop.Attribute, compAttr?.Template);
						}
					}
				}


				var drillableProperties = containerAttrs.FirstOrDefault(p => p.AttributeType == typeof(DrillableAttribute));
				if (drillableProperties != null)
				{
					// Values are read by reflection and null ones are skipped, so nothing is
					// recursed into for them.
					foreach (var drill in drillableProperties.Properties
								.Select(p => new { p, value = p.Key.GetValue(item) })
								.Select(a => new { a, compAttrs = a.p.Key.GetCustomAttributes(typeof(CompositeAttribute), false).OfType<CompositeAttribute>().ToList() })
								.Where(a => a.a.value != null)
								.Select(a => new { Property = a.a.p.Key, Attribute = a.a.p.Value as DrillableAttribute, value = a.a.value, compAttrs = a.compAttrs }))
					{
						// Setting the group's default container here and completing it after the
						// recursion brackets the drilled value's entries; the two calls must stay
						// paired.
						if (drill.Attribute.Group != Group.None)
						{
							map.SetCurrentDefaultContainerWithGroup(drill.Attribute.Group);
						}
						var drilledCompositeAttributes = drill.compAttrs;
						// Fallback order is the drilled property's own composites, then the
						// current item's type, then those inherited from the caller.
						if (!drilledCompositeAttributes.Any())
						{
							drilledCompositeAttributes = typeCompositeAttrs;
						}
						if (!drilledCompositeAttributes.Any())
						{
							drilledCompositeAttributes = parentCompositeAttrs;
						}

						// The single drilled value keeps the top-level removeNonintersectable
						// setting.
						FillMap(new List<object> { drill.value }, ref map, removeNonintersectable, drilledCompositeAttributes);
						if (drill.Attribute.Group != Group.None)
						{
							map.CurrentDefaultContainerComplete();
						}
					}
				}
			}
		}
	}
}
