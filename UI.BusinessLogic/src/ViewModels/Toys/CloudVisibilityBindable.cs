/*
 * Gives a cloud bundle two clickable buttons, each showing one of its clouds and hiding the
 * others. Each button's click handler looks up its cloud from the bundle at click time. It then
 * returns one grouped command that makes the chosen cloud visible and hides the other clouds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    public class CloudVisibilityBindable : RefreshableVmBase
    {
        #region Fields

        /// <summary>
        /// Built on first access by the ShowRaw getter and cached, so every later access returns
        /// the same ButtonValue.
        /// </summary>
        private ButtonValue _showRaw;
        private ButtonValue _showVoxel;
        
        private readonly CloudBundle _cloudBundle;
        private readonly IFacade _facade;

        #endregion

        public CloudVisibilityBindable(CloudBundle cloud, IFacade facade)
        {
            _cloudBundle = cloud;
            _facade = facade;
        }

        [Property(Group.None, true, MappingConstants.DefaultPriority)]
        public ButtonValue ShowRaw => _showRaw ?? (_showRaw =
            CreateButtonValue(() => _cloudBundle.GetScanBucket()));
        
        [Property(Group.None, true, MappingConstants.DefaultPriority)]
        public ButtonValue ShowVoxel => _showVoxel ?? (_showVoxel =
            CreateButtonValue(() => _cloudBundle.GetVoxelReducedCloud()));
        
        /// <summary>
        /// The delegate runs only when the user clicks, so the cloud the bundle holds at that
        /// moment is used, not the one it held when the button was built.
        /// </summary>
        private ButtonValue CreateButtonValue(Func<GARSALIA.Data.Framework.Toy> toy)
        {
            return new ButtonValue(() => Strings.Cloud_Visibility, () => Strings.Cloud_Visibility,
                DisplayPropertyTooltip.None, DisplayProperties.HorizontalAlignment.Left)
            {
                OnUserClicked = () => HideAllExceptOne(toy?.Invoke())

            };
        }

        private ICommandBase HideAllExceptOne(Toy toyToShow)
        {
            var inputBucket = _cloudBundle.GetClippingPlaneBucket();
            var scanBucket = _cloudBundle.GetScanBucket();
            var scanPasses = _cloudBundle.GetScanBucketsScanPassesAndNestedBundles();
            var voxelCloud = _cloudBundle.GetVoxelReducedCloud();

            // Null clouds are dropped from the list. Scan passes are hidden unless the raw scan
            // bucket is the target, in which case they are shown along with it. For example,
            // clicking ShowVoxel, when the voxel cloud differs from the scan bucket, hides the
            // clipping-plane bucket and the scan passes.
            var toCollapse = new List<Toy> {inputBucket, voxelCloud}.Where(t => t != null).ToList();
            if (toyToShow != scanBucket)
                toCollapse.AddRange(scanPasses);
            // This keeps the target from being hidden when it is already in the list, as the voxel
            // cloud is for ShowVoxel.
            toCollapse.Remove(toyToShow);

            var toShow = new List<Toy>();
            if (toyToShow != null)
                toShow.Add(toyToShow);
            if (toyToShow == scanBucket)
                toShow.AddRange(scanPasses);


            // Groups both visibility changes under one label, with the show command listed before
            // the hide command.
            return new MultiCommand(_facade, Strings.Set_Cloud_Visibility)
            {
                Commands =
                {
                    new SetVisibilityCommand(_facade, toShow, VisibilityState.Visible),
                    new SetVisibilityCommand(_facade, toCollapse, VisibilityState.Hidden)
                }
            };
        }
    



    }
}
