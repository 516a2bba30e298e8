using System;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Primitives
{
    /// <summary>
    ///     <para>This <see cref="Primitive" /> is used to wrap a cad element.</para>
    /// </summary>
    [Serializable]
    public class CadPrimitive : Primitive
    {
        /// <summary>
        ///     ID of the cad element in a specific cad model
        /// </summary>
        public string CadID { get; set; }

        /// <summary>
        ///     BrepID of the Brep
        /// </summary>
        public string BrepID { get; set; }

        /// <summary>
        ///     IsDrawing remember if this Drawing already exists as Item
        /// </summary>
        public bool IsDrawing { get; set; }

        /// <summary>
        ///     IsSystemModel is true if this represents and internal cad model link
        /// </summary>
        public bool IsSystemCad { get; set; }

        /// <summary>
        ///     Scale of cad part
        /// </summary>
        public Vector Scale
        {
            // No default is assigned, so Scale holds whatever its type's default is until it is
            // set.
            get;
            set;
        }

        /// <summary>
        ///     Mirror plane of cad part
        /// </summary>
        public Transform MirrorPlane
        {
            // MirrorPlane has no initializer either; callers must set it before relying on it.
            get;
            set;
        }

        /// <summary>
        ///     <para>
        ///         Accepts a visitor that determines how to process this implementation of Primitive
        ///         using double dispatching.
        ///     </para>
        /// </summary>
        /// <typeparam name="TResult">
        ///     <para>
        ///         The type of the result that the visitor will produce when it visits this
        ///         implementation of Primitive.
        ///     </para>
        /// </typeparam>
        /// <param name="primitiveVisitor">
        ///     <para>The visitor that will determine how to process this implementation of Primitive.</para>
        /// </param>
        /// <returns>
        ///     <para>The result produced by the visitor when processing this implementation of Primitive.</para>
        /// </returns>
        public override TResult Accept<TResult>(IPrimitiveVisitor<TResult> primitiveVisitor) =>
                primitiveVisitor.Visit(this);
    }
}
