/*
 * Models a triangle mesh as a list of vertex points and a flat list of indices, three per face.
 * Setting either list, directly or by property name in OnPropertyChanged, notifies feature
 * dependees. Reverse flips the winding of every face. The outline is a 2D convex hull of the
 * points in the primitive's own frame. Convert copies both lists into the data object.
 */
using System.Collections.Generic;

using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Core.Data;
using PolySurfaceData = FennoVan.Core.Data.Primitives.PolySurface;

using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Math.ConvexHull;

using DataItem = FennoVan.Core.Data.Item;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Modelling.Components.Offsets;

namespace FennoVan.Backend.Model.Primitives;

/// <summary>
/// Model object for poly surfaces.
/// </summary>
[AllowNonUniqueName]
[TypeMapping(typeof(PolySurfaceData))]
public class PolySurface : Primitive
{
    #region Private Variables

    /// <summary>
    /// List of points that define the vertexes.
    /// </summary>
    List<Point> _points = [];

    /// <summary>
    /// List of point indexes, three per triangular face.
    /// </summary>
    List<int> _faceIndices = [];

    #endregion

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PolySurface"/> class
    /// </summary>
    /// <param name="modelManager">The underlying model manager.</param>
    internal PolySurface(IModelManager modelManager) : base(modelManager) => VisibilityStyle = default;

    /// <summary>
    /// Initializes a new instance of the <see cref="PolySurface"/> class
    /// </summary>
    internal PolySurface(
        IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
        base(modelManager, converter, item, keepDataId)
    {
        // Data of any other type leaves both lists empty.
        if (item is PolySurfaceData polySurface)
        {
            // List<T> is a reference type, so the data object's list instances are held here, not
            // copied.
            _points = polySurface.Points;
            _faceIndices = polySurface.FaceIndices;
        }
    }

    #endregion

    #region Public Properties

    public override string DefaultName => "Poly Surface";

    public List<Point> Points
    {
        get => _points;
        set => SetAndNotifyFeatureDependees(ref _points, value);
    }

    public List<int> FaceIndices
    {
        get => _faceIndices;
        set => SetAndNotifyFeatureDependees(ref _faceIndices, value);
    }

    #endregion

    #region Public Methods

    public override void Reverse()
    {
        // Example: [0,1,2, 2,1,3] becomes [0,2,1, 2,3,1], since the second and third index of each
        // triple swap. The index count must be a multiple of three, or faces[i + 2] throws
        // ArgumentOutOfRangeException.
        var reversed = new List<int>();
        var faces = FaceIndices;

        for (var i = 0; i < FaceIndices.Count; i += 3)
        {
            reversed.Add(faces[i]);
            reversed.Add(faces[i + 2]);
            reversed.Add(faces[i + 1]);
        }

        // Assigning a new list through the setter, rather than editing in place, triggers the
        // dependee notification.
        FaceIndices = reversed;
    }

    public override List<Point> GetRelativeOutlinePoints()
    {
        // The identity transform keeps the hull in this primitive's frame; only the out result is
        // used.
        new ConvexHull2D(Transform.Identity).SolveRelative(Points, out var result);
        return result;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Double dispatch: the visitor's PolySurface overload is chosen by the static type of this.
    /// </summary>
    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) => primitiveVisitor.Visit(this);

    #endregion Public Methods

    #region Internal Methods

    internal override void Convert(ModelToDataConverter converter, DataItem item)
    {
        if (item is PolySurfaceData polySurface)
        {
            // The same list instances are assigned to the data object.
            polySurface.Points = Points;
            polySurface.FaceIndices = FaceIndices;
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
                // The field is written directly, so dependees are notified explicitly. A newValue
                // of any other type throws InvalidCastException.
                _points = (List<Point>)newValue;
                NotifyFeatureDependees();
                break;

            case nameof(FaceIndices):
                _faceIndices = (List<int>)newValue;
                NotifyFeatureDependees();
                break;
        }

        base.OnPropertyChanged(propertyName, oldValue, newValue);
    }

    #endregion
}
