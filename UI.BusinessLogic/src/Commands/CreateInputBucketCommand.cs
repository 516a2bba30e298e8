/*
 * Creates one prescribed child cubby under each parent toy in a list, and refuses to start if any
 * parent already has that child. All the new cubbies are recorded for undo together, and then a
 * dirt sweep is requested.
 */
using System;
using System.Linq;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Commands
{
    public class CreateInputBucketCommand : CommandWithCubbyResultsBase
    {
        readonly System.Collections.Generic.List<Toy> _parents;
        readonly PrescribedChild _prescribedChild;

        public CreateInputBucketCommand(IFacade facade, System.Collections.Generic.List<Toy> parent, PrescribedChild prescribedChild)
            : base(facade)
        {
            _parents = parent;
            _prescribedChild = prescribedChild;
        }

        /// <summary>
        /// The single-parent form wraps the toy in a one-item list through YieldList and delegates
        /// to the list constructor.
        /// </summary>
        public CreateInputBucketCommand(IFacade facade, Toy parent, PrescribedChild prescribedChild)
            : this(facade, parent.YieldList(), prescribedChild)
        {}

        public override async System.Threading.Tasks.Task Do()
        {
            // Every parent is checked before anything is made, so a conflict on one parent leaves
            // all of them unchanged.
            if (_parents.Any(p => p.GetPrescribedChild((int)_prescribedChild) != null))
            {
                throw new InvalidOperationException();
            }

            var mesh = new System.Collections.Generic.List<Cubby>();
            foreach (var parent in _parents)
            {
                var featuresBucketCubby = parent.MakePrescribedChild((int)_prescribedChild);
                mesh.Add(featuresBucketCubby);
            }
            AddToUndo(mesh);

            RequestDirtSweep();
        }

        public override string Description { get; set; }
    }
}
