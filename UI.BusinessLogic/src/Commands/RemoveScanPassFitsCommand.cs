/*
 * Clears the per-cloud wedge transforms of cloud bundles, with undo. The user action keeps only
 * the CloudBundle items among its context toys and runs the command on them. Do records each
 * bundle's current transforms before clearing them and notifying every scan in the bundle. Undo
 * writes the recorded transforms back.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RemoveScanPassFitsUserAction : UserAction
    {
        public RemoveScanPassFitsUserAction(Interfaces.Data.IFacade facade) : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            var cloudBundles = ContextToys.OfType<CloudBundle>().ToList();
            var cmd = new RemoveScanPassFitsCommand(Facade, cloudBundles);
            await cmd.Run();
        }

        public override string MenuTitle => Strings.Remove_Pass_Fits;
        public override int Priority => 2147483637;
    }

    public class RemoveScanPassFitsCommand : CommandBase
    {
        public List<CloudBundle> CloudBundles { get; set; }

        public override string Description { get; set; } = Strings.Remove_Pass_Fits;

        /// <summary>
        /// The outer key is the bundle and the inner map holds each cloud's transform. It is
        /// rebuilt on every Do, so it always reflects the state just before the latest clear.
        /// </summary>
        private Dictionary<CloudBundle, Dictionary<CloudToy, NScalingTransform>> initialWedgeTransforms;

        public RemoveScanPassFitsCommand(Interfaces.Data.IFacade facade, List<CloudBundle> cloudBundles) : base(facade)
        {
            CloudBundles = cloudBundles;
        }

        public override async Task Do()
        {
            initialWedgeTransforms = new Dictionary<CloudBundle, Dictionary<CloudToy, NScalingTransform>>();

            foreach (var cloudBundle in CloudBundles)
            {
                var initTransforms = cloudBundle.GetCloudsWedgeTransforms();
                // If the same bundle appears twice in CloudBundles, Add throws on the second one.
                initialWedgeTransforms.Add(cloudBundle, initTransforms);

                cloudBundle.ClearCloudsWedgedCloudToCloudBaseTransforms();
                // Scans are notified after the clear so that they pick up the change.
                cloudBundle.TriggerThingChangedOnAllScansInBundle();
            }
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            if (CloudBundles == null)
                return;
            foreach (var cloudBundle in CloudBundles)
            {
                // Bundles added to the public CloudBundles list after Do have no snapshot and are
                // skipped.
                if (initialWedgeTransforms.TryGetValue(cloudBundle, out var initTransforms))
                {
                    cloudBundle.SetCloudsWedgeTransforms(initTransforms);
                    cloudBundle.TriggerThingChangedOnAllScansInBundle();
                }
            }
            RequestDirtSweep();
        }
    }
}
