namespace FennoVan.Backend.Model.Primitives
{
    using System;
    using System.Collections.Generic;
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Features;
    using FennoVan.Core.Data.Primitives;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;

    using CoreFrame = FennoVan.Core.Data.Primitives.Frame;

    /// <summary>
    /// Represents a frame in <see cref="IPointModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CoreFrame))]
    public class Frame : Primitive, IPointModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Frame"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        internal Frame(IModelManager modelManager)
            : base(modelManager)
        {   
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Frame"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep dataId the same <see cref="Core.Data.Item.DataId"/>].</param>
        internal Frame(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {   
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Frame";

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <remarks>
        /// To be used during transformation stage.
        /// </remarks>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public override GeometryType GeometryType => GeometryType.Frame;

        /// <inheritdoc />
        public override List<Point> GetRelativeOutlinePoints()
        {
            // A frame has no outline; callers that collect outline points have to skip frames or
            // handle this exception.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor)
        {
            // Passing this instance picks the frame overload of Visit; a subclass that does not
            // override Accept is visited as a frame.
            return primitiveVisitor.Visit(this);
        }
    }
}
