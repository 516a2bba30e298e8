/*
 * Adds a mesh maker under the building root. When input cubbies are given, it also copies a
 * filtered set of them into the mesh's input bucket through a nested CopyCommand. The filter keeps
 * only cloud toys and cloud bundles, and a cloud whose bundle is also selected is carried by the
 * bundle alone. The new cubby is recorded for undo before the nested copy runs.
 */
using System;
using System.Linq;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateMeshCommand : CommandWithToyResult<MeshMaker>
    {
        readonly string _customName;
        readonly System.Collections.Generic.List<Cubby> _inputCubbies;

        public CreateMeshCommand(IFacade facade, string customName = null, System.Collections.Generic.List<Cubby> inputCubbies = null)
            : base(facade)
        {
            _customName = customName;
            _inputCubbies = inputCubbies;
        }

        public override async System.Threading.Tasks.Task Do()
        {
            // Without a custom name, the default is the localized Mesh string with "1" appended.
            var name = _customName ?? string.Format("{0}{1}", Strings.Mesh, 1);
            var cubby = Building.AddMeshMaker(Building.Root, name);
            AddToUndo(cubby);
            var mesh = (MeshMaker)cubby.Data;

            // A null or empty input list skips the copy, but the mesh is still created.
            if (_inputCubbies?.Any() ?? false)
            {
                var newChildren =
                    ResolveForCloudBundleCubbies(_inputCubbies).ToList();
                var inputBucket = mesh.GetInputBucket();
                var cmd = new CopyCommand(Facade, newChildren, inputBucket);
                await DoNestedCommand(cmd);
            }

            RequestDirtSweep();
        }

        public override string Description
        {
            get => Strings.Create_Mesh;
            set { }
        }

        /// <summary>
        /// Returns the holder cubbies of the selected cloud toys and bundles, and drops every other
        /// toy kind. Duplicate holders collapse in the hash set. Example: selecting a bundle and
        /// one of its clouds yields only the bundle's holder, because that cloud's bundle is in
        /// selectedToys.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Cubby> ResolveForCloudBundleCubbies(System.Collections.Generic.IEnumerable<Cubby> selected)
        {
            var selectedToys = System.Linq.Enumerable.ToHashSet<Toy>(selected.Select(cub => cub.GetToy()).Where(t => t is CloudToy || t is CloudBundle));

            var cubbiesToKeep = new System.Collections.Generic.HashSet<Cubby>();
            foreach (var toy in selectedToys)
            {
                // if toy is bundle, we want to keep whole bundle
                if (toy is CloudBundle)
                {
                    cubbiesToKeep.Add(toy.GetFirstHolderOfMe());
                    continue;
                }
                // if toy is a cloud that doesn't have its bundle selected, we keep it
                if (toy is CloudToy cloudToy && !selectedToys.Contains(cloudToy.GetCloudBundle(false)))
                {
                    cubbiesToKeep.Add(toy.GetFirstHolderOfMe());
                }
            }

            return cubbiesToKeep;
        }
    }
}
