/*
 * Models what the user has selected: whole components on a toy, CAD entities, and subsets of
 * indices in clouds, meshes, vector groups and cross-section splines, all held by SelectionHolder.
 * Equality builds up the hierarchy, starting from the same Toy reference and then adding set
 * equality of indices or the same CAD entity. Cloud selections keep their points in the cloud's
 * frame in a list meant to line up with their indices, which ReduceToBestPoint relies on.
 * SelectionHolder keeps one thread-safe list of all selected items plus a lazily built observable
 * mirror of the tree nodes among them. Removing an index-based selection subtracts its indices
 * from every selection on the same toy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.GraphicsPanes;
using GARSALIA.Licensing;
using GARSALIA.Logging;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.Facade;

public class CadComponentSelection : ComponentSelection, ICadComponentSelection
{
    public CadComponentSelection(Toy toy, Ray selRay, SelectedObCADModelInfo info) : base(toy, selRay)
    {
        ComponentInfo = info;
    }

    public SelectedObCADModelInfo ComponentInfo { get; set; }

    public override bool IsEqual(IComponentSelection compareTo)
    {
        if (base.IsEqual(compareTo) && compareTo is CadComponentSelection cs)
        {
            // Beyond the shared Toy, two CAD selections match only when their sub-entities belong
            // to the same CAD entity, as judged by IsSameEntity.
            return cs.ComponentInfo.SubEntity.Entity.IsSameEntity(ComponentInfo.SubEntity.Entity);
        }
        return false;
    }
}
public class CloudSelection : IndexBasedComponentSelection, ICloudSelection
{
    static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CloudSelection");

    public CloudSelection(CloudToy toy, List<ulong> indicies, List<NPoint> points, Ray selRay) : base(toy, indicies, selRay)
    {
        SelectedPoints.AddRange(points);
    }

    public CloudToy CloudToy => Toy as CloudToy;

    /// <summary>
    /// Points in the cloud's own frame, at the same positions as their indices in SelectedIndicies.
    /// </summary>
    public GarsaliaThreadSafeList<NPoint> SelectedPoints { get; private set; } = new GarsaliaThreadSafeList<NPoint>();

    public List<NPoint> SelectedPointsInWorld
    {
        get
        {
            var retPoints = new List<NPoint>(SelectedPoints.Count);
            // A cloud without its own transform uses identity, so world and cloud points then
            // coincide.
            var cloudToWorld = CloudToy.GetCloudToWorldOrIdentity();
            foreach (var selectedPoint in SelectedPoints)
            {
                retPoints.Add(cloudToWorld * selectedPoint);
            }
            return retPoints;
        }
    }

    public void InvertSelection()
    {
        var total = CloudToy.ComputePointCount();
        // Builds every index from 0 to total-1 and keeps those not selected; with 5 points and
        // {1,3} selected the result is {0,2,4}, and the points are refetched to match.
        var all = new List<ulong>((int)total);
        for(var i = 0ul; i< total; i++)
        {
            all.Add(i);
        }
        var newSelected = all.Except(SelectedIndicies).ToList();
        var allPoints = CloudToy.GetPointsByIndex(newSelected);
        SelectedIndicies.ReplaceWith(newSelected);
        SelectedPoints.ReplaceWith(allPoints);
    }

    public void ReduceToBestPoint()
    {
        var point = GetBestPointInCloud();
        if (point != null)
        {
            // Maps the point back to its index by position, so the two lists must line up; with
            // duplicate points IndexOf gives the first match.
            var index = SelectedIndicies[SelectedPoints.IndexOf(point.Value)];
            SelectedIndicies.Clear();
            SelectedPoints.Clear();
            SelectedPoints.Add(point.Value);
            SelectedIndicies.Add(index);
        }
    }

    public NPoint? GetBestPointInWorld(NPoint? bestPointInCloud = null)
    {
        // Passing a cloud-space point that was already found skips the search.
        if (bestPointInCloud is null)
        {
            bestPointInCloud = GetBestPointInCloud();
        }
        if (bestPointInCloud is null)
        {
            return null;
        }

        return CloudToy.GetCloudToWorldOrIdentity() * bestPointInCloud.Value;
    }

    public NPoint? GetBestPointInCloud()
    {
        // No points gives null; a single point is returned as is.
        if ((SelectedPoints?.Count ?? 0) < 1)
        {
            return null;
        }
        var first = SelectedPoints.First();
        if (SelectedPoints.Count > 1)
        {
            // The search covers at most 1,000,000 points, as returned by GetLimitedSubset.
            var subPoints = SelectedPoints.GetLimitedSubset(1000000);
            if (SelRayInWorld is not null)
            {
                var ray = new Ray(SelRayInWorld);
                // The world ray is moved into the cloud frame with the ! of the cloud-to-world
                // transform, so distances are measured against the stored cloud-space points.
                ray.Transform(!CloudToy.GetCloudToWorldOrIdentity());
                // Starts at 1,000,000, so if no point comes nearer along the ray, the first
                // selected point is kept.
                var minLength = 1000000d;
                foreach (var p in subPoints)
                {
                    var length = ray.DistanceAlongRayToPoint(p.ToNVector());
                    if (length < minLength)
                    {
                        first = p;
                        minLength = length;
                    }
                }

                logger.Trace(string.Format("Picked closest point based on selection ray.  Dist = {0}, Count = {1}", minLength, subPoints.Count));
            }
            else
            {
                // Without a ray, points farther from the mean than one standard deviation of those
                // distances are dropped, and the kept point nearest the new mean wins. For points
                // at 0, 1, 2 and 9 on a line, the mean is 3 and the distances 3, 2, 1, 6 have a
                // deviation near 2, so only 1 and 2 remain. Their mean is 1.5, and the first of
                // the tied points met is kept, since only a strictly smaller distance replaces it.
                var avgOfAll = subPoints.Avg().ToNPoint();
                var deltas = subPoints.Select(p => p.Distance(avgOfAll)).ToList();
                var stdDev = deltas.StandardDeviation();
                var validPoints = subPoints.Where((nPoint, index) => deltas[index] <= stdDev).ToList();
                var newAvg = validPoints.Avg().ToNPoint();
                var minDistance = 1000000d;
                foreach (var p in validPoints)
                {
                    var dist = p.Distance(newAvg);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        first = p;
                    }
                }
                logger.Trace(string.Format("GetBestPointInWorld:  Initial {0}, scrubbed {1}, stdDev {2}, selRay {3}", subPoints.Count, validPoints.Count, stdDev, SelRayInWorld?.ToString() ?? "null"));
            }
        }
        return first;
    }
}
public abstract class ComponentSelection : IComponentSelection
{
    public ComponentSelection(Toy toy, Ray selRay)
    {
        Toy = toy;
        SelRayInWorld = selRay;
    }

    public Toy Toy { get; }

    public Ray SelRayInWorld { get; }


    public virtual bool IsEqual(IComponentSelection compareTo)
    {
        // Base equality is reference equality on Toy; subclasses add their own checks on top of
        // it.
        return compareTo.Toy == Toy;
    }
}
public class CrossSectionCutToySplineSelection : IndexBasedComponentSelection
{
    public CrossSectionCutToySplineSelection(CrossSectionCutToy toy, List<ulong> indicies, Ray selRay) : base(toy, indicies, selRay)
    {
    }

    public CrossSectionCutToy CutToy => Toy as CrossSectionCutToy;
}
public class IndexBasedComponentSelection : ComponentSelection, IIndexBasedComponentSelection
{
    public GarsaliaThreadSafeList<ulong> SelectedIndicies { get; } = new GarsaliaThreadSafeList<ulong>();

    public IndexBasedComponentSelection(Toy toy, List<ulong> indicies, Ray selRay) : base(toy, selRay)
    {
        SelectedIndicies.AddRange(indicies);
    }

    public override bool IsEqual(IComponentSelection compareTo)
    {
        if (base.IsEqual(compareTo) && compareTo is IndexBasedComponentSelection cs)
        {
            // Compares as sets, so order and duplicates are ignored: indices 1, 2, 2 equal 2, 1.
            var indices = new HashSet<ulong>(SelectedIndicies);
            return indices.SetEquals(cs.SelectedIndicies);
        }
        return false;
    }
    public void RemoveIndicies(IEnumerable<ulong> toRemove)
    {
        var removeHash = new HashSet<ulong>(toRemove);
        var myHash = new HashSet<ulong>(SelectedIndicies);
        var intersect = new HashSet<ulong>(removeHash.Intersect(myHash));
        myHash.RemoveWhere(index => intersect.Contains(index));
        // The result is rebuilt from a hash set, so duplicates collapse and the stored order is
        // whatever the set enumerates.
        SelectedIndicies.ReplaceWith(myHash);
    }
}

/// <summary>
/// Index-based selection on a mesh toy that also keeps the points passed in, in the given order.
/// </summary>
public class MeshSelection : IndexBasedComponentSelection
{

    public MeshSelection(MeshToy toy, List<ulong> indicies, List<NPoint> points, Ray selRay) : base(toy, indicies, selRay)
    {
        SelectedPoints.AddRange(points);
    }
    public MeshToy MeshToy => Toy as MeshToy;
    public GarsaliaThreadSafeList<NPoint> SelectedPoints { get; } = new GarsaliaThreadSafeList<NPoint>();
}
public class SelectionHolder : GarsaliaLightVmBase, ISelectionHolder
{
    /// <summary>
    /// Master list of every selected item; each typed Selected* list is a fresh filtered copy of it
    /// on every access.
    /// </summary>
    private GarsaliaThreadSafeList<ISelectedItem> _selection;
    private SafeObservableCollection<IDataTreeNode> _selectedItems;

    public SelectionHolder()
    {
        _selection = new GarsaliaThreadSafeList<ISelectedItem>();
    }
    public SelectionHolder(IList<ISelectedItem> initialItems)
    {
        _selection = new GarsaliaThreadSafeList<ISelectedItem>(initialItems);
    }
    /// <summary>
    /// Built on first access from the tree nodes already in the selection, then kept in step by
    /// Add, Remove and Clear.
    /// </summary>
    public SafeObservableCollection<IDataTreeNode> SelectedItems => _selectedItems ??= new SafeObservableCollection<IDataTreeNode>(SelectedTreeNodes)
    {
        NeverOnUiThread = false
    };
    public List<IDataTreeNode> SelectedTreeNodes => _selection.OfType<IDataTreeNode>().Select(s => s).ToList();
    public List<ICloudSelection> SelectedCloudPoints => _selection.OfType<ICloudSelection>().ToList();
    public List<IVectorSelection> SelectedVectors => _selection.OfType<IVectorSelection>().ToList();
    public List<IComponentSelection> SelectedComponents => _selection.OfType<IComponentSelection>().ToList();
    public List<ICadComponentSelection> SelectedCadComponents => _selection.OfType<ICadComponentSelection>().ToList();
    public List<IIndexBasedComponentSelection> SelectedIndexBasedComponents => _selection.OfType<IIndexBasedComponentSelection>().ToList();

    public void Add(ISelectedItem item)
    {
        // _selection accepts duplicates, while AddIfNew keeps each node once in the observable
        // list.
        _selection.Add(item);
        if (item is IDataTreeNode node)
        {
            SelectedItems.AddIfNew(node);
        }
    }

    public void Remove(ISelectedItem item)
    {
        _selection.Remove(item);
        if (item is IDataTreeNode node)
        {
            SelectedItems.Remove(node);
        }
    }

    public void Clear()
    {
        _selection.Clear();
        SelectedItems.Clear();
    }

    public SelectionHolder MakeCopy()
    {
        // Copies the list of references into a new holder, so the selected items themselves are
        // shared with this one.
        return new SelectionHolder(_selection.ToList());
    }
    public bool IsSelected(IDataTreeNode node)
    {
        return SelectedItems.Contains(node);
    }
    public void Remove(IDataTreeNode node)
    {
        var item = _selection.OfType<IDataTreeNode>().FirstOrDefault(s => s == node);
        // The cast selects the ISelectedItem overload; without it this call would bind to itself.
        Remove((ISelectedItem)item);
    }
    public bool IsSelected(IComponentSelection component)
    {
        // IsEqual is strict, so an index selection counts only if some stored selection on the
        // same toy has exactly the same index set.
        return SelectedComponents.Any(c => c.IsEqual(component));
    }
    public void Remove(IComponentSelection component)
    {
        if (component is IIndexBasedComponentSelection ibComponent)
        {
            Remove(ibComponent);
        }
        else
        {
            // SelectedComponents is a copy, so removing from _selection does not change the
            // sequence being walked.
            foreach (var match in SelectedComponents.Where(c => c.IsEqual(component)))
            {
                _selection.Remove(match);
            }
        }
    }

    private void Remove(IIndexBasedComponentSelection component)
    {
        var otherIndexed = SelectedIndexBasedComponents.Where(s => s.Toy == component.Toy).ToList();
        var removeHash = new HashSet<ulong>(component.SelectedIndicies);
        // For each stored selection on the same toy, subtracts the given indices; for example
        // {1,2,3} minus {2,3} leaves {1}.
        foreach (var selected in otherIndexed)
        {
            var otherHash = new HashSet<ulong>(selected.SelectedIndicies);
            otherHash.ExceptWith(removeHash);
            selected.SelectedIndicies.ReplaceWith(otherHash);
        }
        if (component is CloudSelection cs)
        {
            // Cloud points are subtracted by value too, so indices and points shrink together.
            var removePointsHash = new HashSet<NPoint>(cs.SelectedPoints);
            foreach (var selected in otherIndexed.OfType<CloudSelection>())
            {
                var existingPoints = new HashSet<NPoint>(selected.SelectedPoints);
                existingPoints.ExceptWith(removePointsHash);
                selected.SelectedPoints.ReplaceWith(existingPoints);
            }
        }
        // Selections left with no indices are dropped; the removed component ends up here too if
        // it was stored itself, since its own indices are subtracted from it.
        var setToImp = otherIndexed.Where(c => c.SelectedIndicies.Count == 0).ToList();
        foreach (var selected in setToImp)
        {
            _selection.Remove(selected);
        }
    }

    public void ClearComponentSelection()
    {
        // Removes component selections only; tree nodes and other items stay selected, and the
        // SelectedItems mirror is unchanged.
        var remove = SelectedComponents.ToList();
        foreach (var r in remove)
        {
            _selection.Remove(r);
        }
    }
}

/// <summary>
/// Index-based selection over a vector group toy; equality and removal come from
/// IndexBasedComponentSelection.
/// </summary>
public class VectorSelection : IndexBasedComponentSelection, IVectorSelection
{

    public VectorSelection(VectorGroupToy toy, List<ulong> indicies, Ray selRay) : base(toy, indicies, selRay)
    {
    }

    public VectorGroupToy VectorToy => Toy as VectorGroupToy;
}
