/*
 * Models a single point primitive with a display size and a point-fit error. Its outline is just
 * the origin of its own frame. Size and FitError are read from data in the constructor and written
 * back in Convert. They are also replaced by property name in OnPropertyChanged.
 */
using System.Collections.Generic;

using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Features;
using VertexData = FennoVan.Core.Data.Primitives.Vertex;

using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;

using DataItem = FennoVan.Core.Data.Item;

namespace FennoVan.Backend.Model.Primitives;

/// <summary>
/// Model object for vertexes.
/// </summary>
[AllowNonUniqueName]
[TypeMapping(typeof(VertexData))]
public class Vertex : Primitive, IPointModel
{
    FitPointError _fitError;
    /// <summary>
    /// A vertex built without data starts with a size of 5.
    /// </summary>
    float _size = 5f;

    internal Vertex(IModelManager modelManager) : base(modelManager)
    {
    }

    internal Vertex(
        IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
        base(modelManager, converter, item, keepDataId)
    {
        if (item is not VertexData data)
        {
            return;
        }

        // Both values are taken from the data object, replacing the default size.
        _size = data.Size;
        _fitError = data.FitError;
    }

    public override GeometryType GeometryType => GeometryType.Point;

    public float Size { get => _size; set => Set(ref _size, value); }

    public FitPointError FitError { get => _fitError; set => Set(ref _fitError, value); }

    /// <summary>
    /// Gets a new and unique name for item
    /// </summary>
    public override string DefaultName => "Vertex";

    /// <summary>
    /// A point has no extent, so the outline is the single origin point.
    /// </summary>
    public override List<Point> GetRelativeOutlinePoints() => [Point.Zero];

    #region Public Methods

    public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) => primitiveVisitor.Visit(this);

    #endregion Public Methods

    #region Internal Methods

    internal override void Convert(ModelToDataConverter converter, DataItem item)
    {
        if (item is VertexData vertex)
        {
            vertex.Size = Size;
            // FitError is assigned as the same object, not copied.
            vertex.FitError = FitError;
        }

        base.Convert(converter, item);
    }

    #endregion Internal Methods

    #region Public Methods

    public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
    {
        switch (propertyName)
        {
            case nameof(Size):
                // An unboxing cast: newValue must be a boxed float, so a boxed double throws
                // InvalidCastException.
                _size = (float)newValue;
                break;

            case nameof(FitError):
                // Unlike the Size cast, as yields null for a value of another type instead of
                // throwing.
                _fitError = newValue as FitPointError;
                break;
        }

        base.OnPropertyChanged(propertyName, oldValue, newValue);
    }

    #endregion
}
