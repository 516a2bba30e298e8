/*
 * Counts the datum labels affected by deleting geometry constructions and reports them all in one
 * toast; this class defines no Undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class RemovingDatumsReferencedGeoms : CommandBase
    {
        private readonly List<Cubby> _cubbiesToDelete;
        private readonly List<Toy> _toysToBeDeleted;

        public RemovingDatumsReferencedGeoms(IFacade facade, List<Cubby> cubbiesToDelete, List<Toy> toysToBeDeleted) : base(facade)
        {
            _cubbiesToDelete = cubbiesToDelete;
            _toysToBeDeleted = toysToBeDeleted;
        }
        public override async System.Threading.Tasks.Task Do()
        {
            var datumNamesAffected = 0;
            // Only geometry constructions whose first holder cubby is itself being deleted are
            // counted.
            foreach (var geometry in _toysToBeDeleted.Where(t => t is GeometryConstruction).Cast<GeometryConstruction>())
            {
                if (_cubbiesToDelete.Contains(geometry.GetFirstHolderOfMe()))
                {
                    foreach (var cubby in SetDatumLabelCommand.GetCubbiesWhereThisGeometryIsADatum(geometry))
                    {
                        // The datum cubby is removed from its own path, so only the other cubbies
                        // on the path are checked against the deletion set. Example: with two
                        // datum cubbies, one of them under a deleted parent, the count is 1.
                        var pathAsCubbies = cubby.GetPathAsCubbies();
                        _ = pathAsCubbies.Remove(cubby);
                        if (!_cubbiesToDelete.Intersect(pathAsCubbies).Any())
                        {
                            datumNamesAffected++;
                        }
                    }
                }
            }
            // No toast appears when nothing is affected.
            if (datumNamesAffected > 0)
            {
                SetDatumLabelCommand.ShowDatumLabelDeletionToast(datumNamesAffected);
            }
        }

        public override string Description { get; set; }
    }
}
