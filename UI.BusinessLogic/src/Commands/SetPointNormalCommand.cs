/*
 * Sets one normal vector on a set of point toys and puts back each toy's earlier normal on Undo.
 * After every change it notifies the toy and the construction that owns it as nominal or actual.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetPointNormalCommand : CommandBase
    {
        private readonly List<PointToy> _pointToys;
        private readonly NUnitVector _newNormal;
        private readonly Dictionary<PointToy, NUnitVector> _previousValues = new Dictionary<PointToy, NUnitVector>();

        public override string Description { get; set; } = Strings.Set_Point_Normal;

        public SetPointNormalCommand(IFacade facade, IEnumerable<PointToy> ptToys, NUnitVector newNormal = null) : base(facade)
        {
            _pointToys = ptToys.ToList();
            // Earlier normals are captured here rather than in Do, so Undo returns to the state at
            // construction time; ToDictionary throws on a repeated toy, and a toy without a normal
            // records null.
            _previousValues = _pointToys.ToDictionary(p => p, p => p.Normal?.MakeCopy());
            _newNormal = newNormal?.MakeCopy();
        }

        public override async Task Do()
        {
            _pointToys.ForEach(p =>
            {
                // Each toy gets its own copy, so the toys do not share the command's vector
                // instance; a null new normal clears the normal.
                p.Normal = _newNormal?.MakeCopy();
                PostChangesToToy(p, true, true);
                Facade.Building.OnToyCosmeticChange(p.GetConstructionForWhichIAmTheNominalOrActual());
            });
        }

        public override async Task Undo()
        {
            _previousValues.ForEach(p =>
            {
                p.Key.Normal = p.Value;
                PostChangesToToy(p.Key, true, true);
                Facade.Building.OnToyCosmeticChange(p.Key.GetConstructionForWhichIAmTheNominalOrActual());
            });
        }
    }
}
