using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Interfaces;
using FennoVan.Core.Data.Primitives;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This <see cref="Command" /> is the abstract root for all movements that can exist done by a robot.
    /// </summary>
    [Serializable]
    public abstract class Motion : Command, IVisual
    {
        /// <summary>
        ///     The joint target position of this <see cref="Motion" />.
        /// </summary>
        public JointSet JointTarget { get; set; }

        /// <summary>
        ///     The transform target of this <see cref="Motion" />.
        /// </summary>
        public Transform Transform { get; set; }

        /// <summary>
        /// Motions are visible and awaited by default.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public bool IsAwaited { get; set; } = true;

        /// <summary>
        /// Motions default to the programming graphic layer.
        /// </summary>
        public GraphicLayer Layer { get; set; } = GraphicLayer.Programming;
        public BfKey PhysicalParent { get; set; }

        public BfKey Tool { get; set; }

        public BfKey Machine { get; set; }
        public VisibilityStyle VisibilityStyle { get; set; }  

        public Color Color { get; set; }

        /// <summary>
        /// Each motion gets its own material instance, so changing one motion's material does not
        /// affect the others.
        /// </summary>
        public Material Material { get; set; } = Material.CreateNormalMaterial();

        public bool IsTransparent { get; set; }

        /// <summary>
        /// Each motion starts with its own empty primitive list, so Primitives is not null unless
        /// it is set to null.
        /// </summary>
        public List<Primitive> Primitives { get; set; } = new List<Primitive>();

        public bool ShowCoordinatesFrame { get; set; }
    }
}
