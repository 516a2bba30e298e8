using System.Collections.Generic;
using System.Linq;

using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Core.Data;
using PolyLineData = FennoVan.Core.Data.Primitives.PolyLine;

using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;

using DataItem = FennoVan.Core.Data.Item;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Primitives;

/// <summary>
/// Model object for poly lines.
/// </summary>
[AllowNonUniqueName]
[TypeMapping(typeof(PolyLineData))]
public class PolyLine : Primitive
{
    #region Private Variables

    /// <summary>
    /// Poly point transforms.
    /// </summary>
    List<Transform> _points = [];

    #endregion

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PolyLine"/> class
    /// </summary>
    /// <param name="modelManager">The underlying model manager.</param>
    internal PolyLine(IModelManager modelManager) : base(modelManager) => VisibilityStyle = VisibilityStyle.Both;

    /// <summary>
    /// Initializes a new instance of the <see cref="PolyLine"/> class
    /// </summary>
    internal PolyLine(
        IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
        base(modelManager, converter, item, keepDataId)
    {
        // When the data item is not a poly line data object, the point list stays empty.
        if (item is PolyLineData polyLine)
        {
            // The list is taken over as is, so later edits to it are shared with the data item.
            _points = polyLine.Points;
        }
    }

    #endregion

    #region Public Properties

    public override string DefaultName => "Poly Line";

    /// <summary>
    /// Relative transforms to the points on the poly line, starting at (0, 0, 0).
    /// </summary>
    public List<Transform> Points
    {
        get => _points;
        set => SetAndNotifyFeatureDependees(ref _points, value);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Each point is rotated by pi about its own X axis while the order of the points is kept.
    /// Applying this twice gives back the original orientations.
    /// </summary>
    public override void Reverse()
    {
        var reverted = new List<Transform>();

        foreach (var transform in Points)
        {
            reverted.Add(transform * Transform.CreateFromEulerXyz(System.Math.PI, 0d, 0d));
        }
        // Assigning a new list, rather than editing in place, is what triggers the feature
        // dependee notification.
        Points = reverted;
    }

    public override List<Point> GetRelativeOutlinePoints()
    {
        // Point origins are already relative to this primitive, so the outline
        // is expressed in this primitive's own frame.
        return Points.Select(transform => transform.Origin).ToList();
    }

    #endregion

    #region Public Methods

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) => primitiveVisitor.Visit(this);

    #endregion Public Methods

    #region Internal Methods

    internal override void Convert(ModelToDataConverter converter, DataItem item)
    {
        if (item is PolyLineData polyLine)
        {
            // The model's list is shared with the data item, not copied.
            polyLine.Points = Points;
        }

        base.Convert(converter, item);
    }

    #endregion Internal Methods

    #region Public Methods

    public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
        switch (propertyName)
        {
            case nameof(Points):
                // This writes the field directly so that applying a change does not raise another
                // change through the setter. Dependees are still notified by hand.
                _points = (List<Transform>)newValue;
                NotifyFeatureDependees();
                break;
        }

        base.OnPropertyChanged(propertyName, oldValue, newValue);
    }

    #endregion
}
