/*
 * Builds and holds a tree of ContainerDisplay nodes. Grouped containers and properties are placed
 * by their Group, while ungrouped ones go under the current default container or, with none, into
 * the roots or a shared group-less root. Callers bracket a scope with
 * SetCurrentDefaultContainerWithGroup and CurrentDefaultContainerComplete, which push and pop a
 * stack of default containers; lookups by group search that stack before the whole tree. A second
 * container with the same group under one parent is merged through AddSyncedContainer instead of
 * being added again. Cleanup, UpdatePropertyValues and Dispose walk the tree, and Equals compares
 * maps by property value source or similarity and by container similarity.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace UI.BusinessLogic.Mapping
{
    /// <summary>
    /// The debugger shows only how many root containers exist, not the group-less root or the
    /// default stack.
    /// </summary>
    [DebuggerDisplay("Root containers: {" + nameof(Roots) + ".Count}")]
    public class ContainerMap : IEquatable<ContainerMap>, IDisposable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ContainerMap");

        public List<ContainerDisplay> Roots { get; } = new List<ContainerDisplay>();
        /// <summary>
        /// Created by AddProperty for the first ungrouped property added while no default container
        /// is set; it is never put in Roots, so AllContainers does not reach it.
        /// </summary>
        public ContainerDisplay RootContainerWithNoGroup { get; private set; }

        /// <summary>
        /// The top entry scopes ungrouped items and is searched first by group lookups; each push
        /// here is meant to be undone by one call to CurrentDefaultContainerComplete.
        /// </summary>
        private Stack<ContainerDisplay> DefaultContainers { get; } = new Stack<ContainerDisplay>();

        /// <summary>
        /// Yields properties depth first, each container's own before its children's.
        /// </summary>
        public IEnumerable<PropertyDisplay> AllProperties(IEnumerable<ContainerDisplay> containers = null)
        {
            containers = containers ?? Roots;
            // Reference comparison: the group-less root's properties are included only when the
            // walk starts at Roots, never in the recursive calls that pass Children.
            if (containers == Roots && RootContainerWithNoGroup != null)
            {
                foreach (var prop in RootContainerWithNoGroup.Properties)
                {
                    yield return prop;
                }
            }
            foreach (var container in containers)
            {
                foreach (var prop in container.Properties)
                    yield return prop;
                foreach (var prop in AllProperties(container.Children))
                    yield return prop;
            }
        }

        /// <summary>
        /// Pre-order walk yielding each container before its descendants; the group-less root is
        /// not included.
        /// </summary>
        public IEnumerable<ContainerDisplay> AllContainers(IEnumerable<ContainerDisplay> containers = null)
        {
            containers = containers ?? Roots;
            foreach (var container in containers)
            {
                yield return container;
                foreach (var c in AllContainers(container.Children))
                    yield return c;
            }
        }
        /// <summary>
        /// With an empty stack the group is searched across the whole tree from Roots; otherwise
        /// only the current head's descendants are searched, so nested scopes must follow the
        /// tree's nesting.
        /// </summary>
        public void SetCurrentDefaultContainerWithGroup(Group group)
        {
            if (DefaultContainers.Any())
            {
                var head = DefaultContainers.Peek();

                if (head.Children.Any())
                {
                    PushIt(head.Children, head.Definition.Self);
                }
                else
                {
                    // A head without children can only be re-entered with its own group, which pushes
                    // it again so the paired completion pops only that entry; any other group is
                    // logged and nothing is pushed.
                    if (head.Definition.Self != group)
                    {
                        logger.Error($"Group {group} is not associated to any parent Group!");
                    }
                    else
                    {
                        DefaultContainers.Push(head);
                    }
                }
            }
            else
            {
                PushIt(Roots);
            }

            // When no container matches, the miss is logged and the stack is left unchanged rather
            // than throwing.
            void PushIt(IEnumerable<ContainerDisplay> start, Group? parentGroup = null)
            {
                var toPush = MatchRecursive(group, start);
                if (toPush != null)
                {
                    DefaultContainers.Push(toPush);
                }
                else
                {
                    logger.Error($"Unable to find a group under {(parentGroup.HasValue ? parentGroup.Value.ToString() : "root")} for {group}");
                }
            }
        }

        /// <summary>
        /// An empty stack makes this a no-op, so an unmatched call does not throw.
        /// </summary>
        public void CurrentDefaultContainerComplete()
        {
            if (DefaultContainers.Any())
                DefaultContainers.Pop();
        }

        /// <summary>
        /// Searches the default stack entries and their descendants from the top of the stack down,
        /// then falls back to the whole tree from Roots; null means no container has the
        /// attribute's Parent as its group.
        /// </summary>
        public ContainerDisplay MatchParent(ContainerAttribute attribute)
        {
            if (DefaultContainers.Any())
            {
                var viaDefaultGroup = MatchRecursive(attribute.Parent, DefaultContainers);
                if (viaDefaultGroup != null)
                    return viaDefaultGroup;
            }
           
            return MatchRecursive(attribute.Parent, Roots);
        }

        /// <summary>
        /// For Group.None only the default head's direct children are checked, and that result,
        /// even null, is returned without falling back; with no default, or for any other group,
        /// the search ends at Roots after trying the stack.
        /// </summary>
        public ContainerDisplay ContainerForGroup(Group group)
        {
            if (group == Group.None)
            {
                var @default = GetDefaultContainer();
                if (@default != null)
                {
                    var defaultMatch = @default.Children.FirstOrDefault(c => c.Definition.Self == group);
                    if (defaultMatch == null)
                    {
                        logger.Error($"Unable to find a container for group {group} under current node {@default.Definition.Self}");
                    }
                    return defaultMatch;
                }
            }
            else
            {
                if (DefaultContainers.Any())
                {
                    var viaDefaultGroup = MatchRecursive(group, DefaultContainers);
                    if (viaDefaultGroup != null)
                        return viaDefaultGroup;
                }
            }

            return MatchRecursive(group, Roots);
        }

        private ContainerDisplay GetDefaultContainer()
        {
            if (DefaultContainers.Any())
                return DefaultContainers.Peek();
            return null;
        }
        /// <summary>
        /// Depth-first pre-order search returning the first container whose Self equals toMatch, or
        /// null; a match higher in the tree hides same-group containers deeper down.
        /// </summary>
        private ContainerDisplay MatchRecursive(Group toMatch, IEnumerable<ContainerDisplay> roots)
        {
            foreach (var root in roots)
            {
                if (root.Definition.Self == toMatch)
                    return root;
                var match = MatchRecursive(toMatch, root.Children);
                if (match != null)
                    return match;
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the container names a parent group that no container matches, in
        /// which case the new display is attached nowhere.
        /// </summary>
        public bool AddContainer(object item, System.Reflection.PropertyInfo prop, ContainerAttribute container)
        {
            var containerDisplay = ContainerDisplayFactory.Factory(item, prop, container);
            if (container.Parent == Group.None)
            {
                var @default = GetDefaultContainer();
                if (@default != null)
                {
                    ContainerHelper(@default);
                }
                else
                {
                    // At root level a second container for an existing root group is merged into
                    // the first instead of becoming another root.
                    var alreadyRoot = Roots.FirstOrDefault((r) => r.Definition.Self == container.Self);
                    if (alreadyRoot != null)
                    {
                        alreadyRoot.AddSyncedContainer(containerDisplay);
                    }
                    else
                    {
                        Roots.Add(containerDisplay);
                    }
                }
                return true;
            }
            var parentContainer = MatchParent(container);
            if (parentContainer != null)
            {
                ContainerHelper(parentContainer);
                return true;
            }

            return false;

            // Shared by both placement paths, so merging by group applies under a default
            // container and under a matched parent alike.
            void ContainerHelper(ContainerDisplay parentContainer)
            {
                //This parent container may already have a matching child container
                var matching = parentContainer.Children.FirstOrDefault(c => c.Definition.Self == container.Self);
                if (matching != null)
                {
                    matching.AddSyncedContainer(containerDisplay);
                }
                else
                {
                    parentContainer.AddChild(containerDisplay);
                }
            }
        }

        /// <summary>
        /// Ungrouped properties go to the default head or, with none, to the group-less root;
        /// grouped ones go to the container ContainerForGroup finds and are dropped with a log
        /// entry when none exists.
        /// </summary>
        public void AddProperty(object item, System.Reflection.PropertyInfo prop, PropertyAttribute property, string compositeTemplate)
        {
            if (property.Group == Group.None)
            {
                var @default = GetDefaultContainer();

                if (@default != null)
                {
                    var propertyDisplay = new PropertyDisplay(prop, property, item, compositeTemplate);
                    @default.InsertProperty(propertyDisplay);
                }
                else
                {
                    if (RootContainerWithNoGroup == null)
                    {
                        // Created once and shared by all ungrouped properties; the default priority is passed
                        // as is to ContainerAttribute.
                        RootContainerWithNoGroup = new ContainerDisplay(item, prop, new ContainerAttribute(Group.None, Group.None, MappingConstants.DefaultPriority, null, false));
                    }
                    RootContainerWithNoGroup.InsertProperty(new PropertyDisplay(prop, property, item, compositeTemplate));
                }
            }
            else
            {
                var containerForGroup = ContainerForGroup(property.Group);
                var propertyDisplay = new PropertyDisplay(prop, property, item, compositeTemplate);
                if (containerForGroup == null)
                {
                    logger.Error($"Couldn't find a container for property {prop.Name} specifying group {property.Group}");
                    return;
                }
                containerForGroup.InsertProperty(propertyDisplay);
            }
            
        }

        /// <summary>
        /// Cleans each root and the group-less root, then links deferred displays: for every value
        /// whose DeferredDisplaySource delegate returns a detail, the container holding that value
        /// gets the container holding that detail as its own DeferredDisplaySource.
        /// </summary>
        public void Cleanup(int selectedItemsCount)
        {
            // Iterates over a copy, so the loop does not enumerate the live Roots list while each
            // root is cleaned.
            foreach (var root in Roots.ToList())
            {
                root.Cleanup(selectedItemsCount);
            }

            (RootContainerWithNoGroup)?.Cleanup(selectedItemsCount);
            var allContainers = AllContainers();
            // The query is run to a list before any assignment; AllContainers is lazy and is
            // walked again for each lookup below.
            foreach (var needsDeferred in allContainers.Select(c => new { c, values = c.Values }).SelectMany(a => a.values, (a, v) => new { a, v }).Select(a => new { a, deferred = a.v.DeferredDisplaySource }).Where(a => a.deferred != null).Select(a => new { a, source = a.deferred() }).Where(a => a.source != null).Select(a => new { Display = a.a.a.a.c, Detail = a.a.a.v, DeferredDetail = a.source }).ToList())
            {
                // First throws if no container in the tree holds the deferred detail; the
                // group-less root is not searched.
                var matching = allContainers.First(c => c.Values.Contains(needsDeferred.DeferredDetail));
                needsDeferred.Display.DeferredDisplaySource = matching;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContainerMap);
        }

        /// <summary>
        /// Maps match when property and container counts agree, every property here has a
        /// counterpart in other with the same value source or else one that is SimilarTo it, and
        /// every container here has a similar one in other. A similarity match calls
        /// UpdateValueSource on the other map's property, so Equals can change other.
        /// </summary>
        public bool Equals(ContainerMap other)
        {
            if (other == null) return false;
            var propertiesA = other.AllProperties().ToList();
            var propertiesB = AllProperties().ToList();

            var containersA = other.AllContainers().ToList();
            var containersB = AllContainers().ToList();

            // Property counts include the group-less root's properties, but container counts leave
            // that root out.
            var matching = propertiesA.Count == propertiesB.Count && containersA.Count() == containersB.Count();
            if (!matching)
                return false;

            // Starts true only when there are no properties; each found property keeps it true and
            // the first missing one ends the loop with false.
            matching = !propertiesB.Any();
            foreach (var prop in propertiesB)
            {
                var doesMatchExist = false;
                // We are only going to consider that this property still exists (even if it is something like START time), if it has the same underlying value source
                var match = propertiesA.FirstOrDefault(p => p.ValueSource == prop.ValueSource);
                if (match == null)
                {
                    // But wait! If can't get this match, we can still consider this property on this end "unchanged" if it is similar enough (same type, like a continuous value)
                    //    but doesn't have the exact same value source (same object instance)
                    match = propertiesA.FirstOrDefault(p => p.SimilarTo(prop));
                    if (match != null)
                    {
                        match.UpdateValueSource(prop);
                        doesMatchExist = true;
                        matching = true;
                    }
                }
                else // Means we found it originally
                {
                    doesMatchExist = true;
                    matching = true;
                }

                if (!doesMatchExist)
                {
                    matching = false;
                    break;
                }
            }

            if (!matching)
                return false;

            foreach (var container in containersB)
            {
                // Matching is not one-to-one: several containers here may pair with the same
                // container in other.
                var found = containersA.FirstOrDefault(c => c.SimilarTo(container, false));
                if (found == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the references of the group-less root, the Roots list and the stack rather than
        /// the tree's contents.
        /// </summary>
        public override int GetHashCode()
        {
            return ((RootContainerWithNoGroup != null ? RootContainerWithNoGroup.GetHashCode() : 0) * (397) ^ (
                   (Roots != null ? Roots.GetHashCode() : 0)) * (397) ^
                   (DefaultContainers != null ? DefaultContainers.GetHashCode() : 0));
        }

        /// <summary>
        /// Renders the group-less root first, then each root, as indented text with a header per
        /// container, one line per property and its value, and children one level deeper.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (RootContainerWithNoGroup != null)
            {
                Append(ref sb, RootContainerWithNoGroup.Yield());
            }
            Append(ref sb, Roots);
            return $"{sb.ToString()}";
        }

        /// <summary>
        /// Each level adds one tab: a root's header has none, its properties and its children's
        /// headers one, and those children's properties two.
        /// </summary>
        private void Append(ref StringBuilder output, IEnumerable<ContainerDisplay> containers, int indent = 0)
        {
            foreach (var container in containers)
            {
                output.Append(new string('\t', indent) + $" --- {container.Definition.Self} ---\n");
                
                foreach (var property in container.Properties)
                {
                    output.Append(new string('\t', indent + 1) + $" {property.Property.Name} - {property.Value}\n");
                }

                Append(ref output, container.Children, indent + 1);
            }
        }

        /// <summary>
        /// Refreshes every container in the tree, then the group-less root, which AllContainers
        /// does not reach.
        /// </summary>
        public void UpdatePropertyValues()
        {
            foreach (var c in AllContainers())
            {
                c.UpdatePropertyValues();
            }
            RootContainerWithNoGroup?.UpdatePropertyValues();
        }

        /// <summary>
        /// Disposes the group-less root, each root and each container still on the default stack;
        /// nested children are not disposed directly here.
        /// </summary>
        public void Dispose()
        {
            RootContainerWithNoGroup?.Dispose();
            foreach (var root in this.Roots)
            {
                root.Dispose();
            }

            foreach (var @default in this.DefaultContainers)
            {
                @default.Dispose();
            }
        }
    }
}
