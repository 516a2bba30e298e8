/*
 * Models a tool whose only geometry is one red line. The default constructor replaces any
 * primitives with a single line of length 1000. That line is ignored for collisions, and the tool
 * cannot be dragged. The data constructor adds nothing beyond the base conversion, and
 * AssignGraphics ignores the shapes passed to it.
 */
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Primitives;

namespace FennoVan.Backend.Model.Tools.Special
{
    [TypeMapping(typeof (Core.Data.Tools.Special.LaserBeamTool))]
    public class LaserBeamTool : Tool
    {
        internal LaserBeamTool(IModelManager modelManager) : base(modelManager)
        {
            Transform          = Transform.Identity;
            // Empties the primitive list first, so the line added below is its only entry.
            Primitives.Clear();
            Line line = modelManager.Create<Line>();
            line.Length = 1000;
            line.Transform = Transform.Identity;
            line.Color = Color.Red;
            // The beam is drawn but skipped by collision checks.
            line.IgnoreForCollisions = true;
            Primitives.Add(line);
        }

        internal LaserBeamTool(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Laser Beam";

        public override bool CanDrag => false;

        /// <summary>
        /// Empty override: the tool keeps its line and takes none of the supplied shapes.
        /// </summary>
        public override void AssignGraphics(List<VisualItem> shapes)
        { }
    }
}
