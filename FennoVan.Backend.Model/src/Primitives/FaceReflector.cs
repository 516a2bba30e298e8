using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Core.Data;
using FaceReflectorData = FennoVan.Core.Data.Primitives.FaceReflector;

using LanreFen.FennoVan.Core.Attributes;

using DataItem = FennoVan.Core.Data.Item;
using FennoVan.Backend.Model.Interfaces;

namespace FennoVan.Backend.Model.Primitives;

/// <summary>
/// Model object for face reflectors.
/// </summary>
[AllowNonUniqueName]
[TypeMapping(typeof(FaceReflectorData))]
public class FaceReflector : Sphere
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FaceReflector"/> class.
    /// </summary>
    /// <param name="modelManager">The underlying model manager.</param>
    internal FaceReflector(IModelManager modelManager) : base(modelManager)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FaceReflector"/> class.
    /// </summary>
    internal FaceReflector(
        IModelManager modelManager, IConverter converter, object item, bool keepDataId) :
        base(modelManager, converter, item, keepDataId)
    {
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// This adds no state of its own. Storage and change handling all come from the base sphere.
    /// </summary>
    public override string DefaultName => "Face Reflector";

    #endregion
}
