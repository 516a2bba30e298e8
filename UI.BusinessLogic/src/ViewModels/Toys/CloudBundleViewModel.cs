/*
 * Presents a cloud bundle to the UI as a view model: it builds the bundle's display properties
 * lazily, saves the cloud point size when serialized, and hides the source scan passes after a
 * computation that leaves a visible voxel cloud. Each bindable is built the first time its
 * property is read and then cached in a field. Its DataSource reads the toy each time, and user
 * edits become commands the facade can undo. The point size lives in this view model rather than
 * on the toy. Changing it raises a cosmetic change on the bundle and on every cloud it holds, so
 * they redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Prompting;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class CloudBundleViewModel : MeasurementTargetViewModel<CloudBundle>, IHaveInputBucketControl, IExposeToy
    {
        /// <summary>
        /// Serialization key for the point size, shared by the deserialization constructor and
        /// GetObjectData.
        /// </summary>
        private const string CloudPointSizeKey = "CloudPointSizeJobUnits";

        /// <summary>
        /// Cache for the ClippingPlanes wrapper, filled on first read.
        /// </summary>
        private PromptInputsWrapper _clippingPlanes;

        /// <summary>
        /// Expanded container for the clipping-plane properties; its Order of 40 is below the voxel
        /// cloud container's 50.
        /// </summary>
        [Container(Group.ClippingPlanes, Group.None, MappingConstants.DefaultPriority, null, false, Order = 40)]
        public ContainerDetail ClippingPlanesContainer { get; } = new ContainerDetail() { IsExpanded = true };

        [Container(Group.VoxelCloud, Group.None, MappingConstants.DefaultPriority, null, false, Order = 50)]
        public ContainerDetail VoxelCloudContainer { get; } = new ContainerDetail() { IsExpanded = true };

        /// <summary>
        /// Each of these fields except _cloudPointSize caches a bindable that its property creates
        /// on first read and returns from then on.
        /// </summary>
        private UlongValue _voxelPointCount;
        /// <summary>
        /// The point size itself, kept in this view model and written out by GetObjectData.
        /// </summary>
        private double _cloudPointSize;
        private TextValue _sourceInstrument;
        private TextValue _sourceInstrumentIconResource;
        private BoolValue _isFrozen;
        private LengthIterator _cloudSizeDisplay;
        private UlongValue _pointCount;
        private CloudVisibilityBindable _visibilityBindable;
        private LengthValue _clippingPlaneOffset;
        private BoolValue _createVoxelCloud;

        #region Serialization

        /// <summary>
        /// Deserialization constructor: the base reads its own state before the point size is read
        /// back.
        /// </summary>
        protected CloudBundleViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The point size is restored under the same key GetObjectData writes; renaming the key
            // breaks reading previously saved objects.
            info.GetValue(CloudPointSizeKey, out _cloudPointSize);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base writes its values first, and the point size is appended under its own key,
            // matching what the constructor reads.
            base.GetObjectData(info, context);
            info.AddValue(CloudPointSizeKey, _cloudPointSize);
        }

        #endregion


        /// <summary>
        /// Constructor for a live bundle, as opposed to one rebuilt from serialized data.
        /// </summary>
        public CloudBundleViewModel(CloudBundle cloudBundle, IFacade facade) : base(cloudBundle, facade)
        {
            // New bundles start at a point size of 0.01, which lies inside the 0 to 0.1 range the
            // slider allows.
            _cloudPointSize = 0.01;
        }

        public override void OnComputed()
        {
            // The base handling runs before any of the refresh and visibility steps below.
            base.OnComputed();
            // If there is no primary HUD, mc ends up null and the point-count refresh is skipped.
            var hud = Facade.InstManager.PrimaryHudModel;
            var mc = hud?.MeasurementController;
            // The measurement controller refreshes its point count only while this bundle is its
            // current target.
            if (mc != null && mc.MeasurementTarget == Toy)
                mc.UpdateUIForPointCountChange();

            // The visibility check runs only when the bundle reports that something will be
            // created.
            if(Toy.SomethingWillBeCreated)
            {
                // Only the voxel-reduced cloud is checked, and a null one is dropped first; so the
                // scan passes are hidden only when a voxel cloud exists and its view model is
                // visible.
                if (new List<Toy> { Toy.GetVoxelReducedCloud() }.Where(toy => toy != null).Any(toy =>
                {
                    // A voxel cloud whose view model is missing or is not a tree node descriptor
                    // counts as not visible.
                    var vm = Facade.ViewModelForToy(toy) as ITreeNodeDescriptor;
                    if (vm == null)
                        return false;
                    return vm.VisibilityState == VisibilityState.Visible;
                }))
                {
                    HideScanPassesUsedInComputation();
                }
            }
        }



        /// <summary>
        /// Public, so it can also be called outside OnComputed; it sets each cloud used in the
        /// computation to Hidden.
        /// </summary>
        public void HideScanPassesUsedInComputation()
        {
            // Scan passes that have no view model are skipped.
            foreach (var cloud in Toy.CloudsUsedInCloudBundleComputation)
            {
                var node = Facade.ViewModelForToy(cloud);
                if (node != null)
                {
                    node.VisibilityState = VisibilityState.Hidden;
                }
            }
        }

        #region Bindable properties

        /// <summary>
        /// The icon is fixed for every cloud bundle.
        /// </summary>
        public override string IconResource => "CloudBundleIcon";

        /// <summary>
        /// The setter is private and is only used by UpdateCloudPointSize.
        /// </summary>
        public double CloudPointSize
        {
            get => _cloudPointSize;
            private set => _cloudPointSize = value;
        }

        /// <summary>
        /// Shows the name of the bundle's sole instrument, or null when GetSoleInstrument returns
        /// none. It shares the MeasuredBy composite with the icon property below.
        /// </summary>
        [Property(Group.None, true, 10, null, CompositeGroup.None, false,
            Composite = CompositeGroup.MeasuredBy)]
        public TextValue SourceInstrument
        {
            get
            {
                return _sourceInstrument ?? (_sourceInstrument = new TextValue(() => Facade,
                           () => Strings.Measured_By, DisplayPropertyTooltip.None, true)
                       {
                           DataSource = () => Toy.GetSoleInstrument()?.Name
                       });
            }
        }

        /// <summary>
        /// Shows the icon of the sole instrument's view model, or null when there is no instrument
        /// or no view model for it.
        /// </summary>
        [Property(Group.None, true, 10, null, CompositeGroup.None, false,
            Composite = CompositeGroup.MeasuredBy)]
        public TextValue SourceInstrumentIconResource
        {
            get
            {
                return _sourceInstrumentIconResource ?? (_sourceInstrumentIconResource = new TextValue(() => Facade,
                           () => Strings.Measured_By, DisplayPropertyTooltip.None, true)
                       {
                           DataSource = () => Facade.ViewModelForToy(Toy.GetSoleInstrument()) ?.IconResource
                       });
            }
        }

        /// <summary>
        /// Frozen is the inverse of ActivelyComputed. When the user ticks it, the command writes
        /// the negation of the value being built. For example, a BuildingValue of true sets
        /// ActivelyComputed to false.
        /// </summary>
        [Property(Group.None, true, 20, PropertyTemplate.BoolEntryLabelLeft)]
        public BoolValue IsFrozenDisplayProperty => _isFrozen ?? (_isFrozen = new BoolValue(
                                                             () => Strings.Frozen,
                                                             DisplayPropertyTooltip.None)
                                                         {
                                                             DataSource = () => !Toy.ActivelyComputed,

                                                             OnUserChanged = () => new SetPropertyOrFieldCommand(Facade,
                                                                 Toy, nameof(Toy.ActivelyComputed),
                                                                 !_isFrozen.BuildingValue, Toy)
                                                         });


        /// <summary>
        /// A LengthValue limited to 0 to 0.1 is wrapped in a LengthIterator, which also applies its
        /// changes through UpdateCloudPointSize.
        /// </summary>
        [Property(Group.None, true, 25, null, CompositeGroup.None, false, PreferedTemplate = PropertyTemplate.ToyLengthValueSlider)]
        public LengthIterator CloudSizeDisplay
        {
            get
            {
                if (_cloudSizeDisplay == null)
                {
                    // The value reads the field directly, so it always reflects the current size
                    // of this instance.
                    var x = new LengthValue(() => Facade, () => Strings.Point_Size,
                        DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => _cloudPointSize,
                        CommandWhenChanged = value =>
                        {
                            // The size is captured when the command is built, so undo restores the
                            // value from before this change, not whatever the size is when undo
                            // runs.
                            var start = _cloudPointSize;
                            // Both do and undo go through UpdateCloudPointSize, so both trigger
                            // the same redraw of the bundle and its clouds.
                            return new GenericCommand(Facade)
                            {
                                Description = Strings.Set_Cloud_Point_Size,
                                OnDo = async () => UpdateCloudPointSize(value),
                                OnUndo = async () => UpdateCloudPointSize(start)
                            };
                        },
                        MinValue = 0,
                        MaxValue = 0.1
                    };

                    // The slider steps by a fixed 0.001, so the full 0 to 0.1 range takes 100
                    // steps.
                    _cloudSizeDisplay = new LengthIterator(Facade, x, UpdateCloudPointSize)
                    {
                        StepSizeFunction = value => 0.001
                    };
                }
                // Once built, the same iterator is returned on every read.
                return _cloudSizeDisplay;
            }

        }

        /// <summary>
        /// Read-only count taken live from the toy each time the value refreshes.
        /// </summary>
        [Property(Group.None, true, 30, PropertyTemplate.TextReadOnlyLabelLeft)]
        public UlongValue PointCount
        {
            get
            {
                return _pointCount ?? (_pointCount = new UlongValue(() => Facade, () => Strings.Point_Count,
                           DisplayPropertyTooltip.None, true)
                       {
                           DataSource = () => Toy.PointCount
                       });
            }
        }

        /// <summary>
        /// Composite for the show-raw and show-voxel buttons, which can also be drilled into.
        /// </summary>
        [Composite(CompositeGroup.None, PropertyTemplate.CloudVisibilityTemplate, 40, true), Drillable(Group.None)]
        public CloudVisibilityBindable VisibilityBindable
        {
            get
            {
                if (_visibilityBindable == null)
                {
                    // Under unit tests no bindable is created and null is returned, and since the
                    // field stays null a later call checks again.
                    if (Globals.InUnitTest)
                        return null;
                    // The bindable gets the toy and facade so its buttons can build visibility
                    // commands for this bundle.
                    _visibilityBindable = new CloudVisibilityBindable(Toy, Facade);
                }

                return _visibilityBindable;
            }
        }



        /// <summary>
        /// A one-item list holding this bundle passes the all-CloudBundle check in
        /// GetPromptInputsWrapper, so the wrapper covers just this bundle's clipping-plane bucket.
        /// </summary>
        [Property(Group.ClippingPlanes, true, 0, null, CompositeGroup.None, false, PreferedTemplate = PropertyTemplate.WrappedPhysicalToyInputsDataTemplateWithoutXYZ)]
        public PromptInputsWrapper ClippingPlanes => _clippingPlanes ?? (_clippingPlanes = GetPromptInputsWrapper(new List<Toy> { Toy }));

        [Property(Group.ClippingPlanes, true, 10, PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue ClippingPlaneOffset
        {
            get
            {
                // Edits become a SetPropertyOrFieldCommand on ClippingPlaneOffset, targeting only
                // this toy.
                return _clippingPlaneOffset ?? (_clippingPlaneOffset = new LengthValue(() => Facade, () => Strings.Clipping_Plane_Offset,
                           DisplayPropertyTooltip.None, false)
                       {
                           DataSource = () => Toy.ClippingPlaneOffset,
                           CommandWhenChanged = val => new SetPropertyOrFieldCommand(Facade, new[] { Toy },
                               nameof(Toy.ClippingPlaneOffset), val, new[] { Toy })
                       });
            }
        }

        [Property(Group.VoxelCloud, true, 0, PropertyTemplate.BoolEntryLabelLeft)]
        public BoolValue CreateVoxelCloud
        {
            get
            {
                // Switching voxel creation uses its own command rather than a plain field set;
                // VoxelSize and VoxelPointCount are enabled only while this is on.
                return _createVoxelCloud ?? (_createVoxelCloud = new BoolValue(() => Strings.Create,
                           DisplayPropertyTooltip.None)
                       {
                           DataSource = () => Toy.CreateVoxelizedCloud,
                           CommandWhenChanged = val =>
                               new SetCreateVoxelizedCloudCommand(Facade, Toy.YieldList(), val)
                       });
            }
        }

        [Property(Group.VoxelCloud, true, 10, PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue VoxelSize
        {
            // Voxel size can be edited only while creating a voxelized cloud is switched on.
            get
            {
                // Edits to the voxel size are applied to VoxelCloudVoxelSize through a
                // SetPropertyOrFieldCommand.
                return _voxelSize ?? (_voxelSize = new LengthValue(() => Facade, () => Strings.Voxel_Size,
                           DisplayPropertyTooltip.None, false)
                       {
                           DataSource = () => Toy.VoxelCloudVoxelSize,
                           CommandWhenChanged = val => new SetPropertyOrFieldCommand(Facade, new[] { Toy },
                               nameof(Toy.VoxelCloudVoxelSize), val, new[] { Toy }),
                           EnabledCheck = () => Toy.CreateVoxelizedCloud
                       });
            }
        }

        /// <summary>
        /// Cache for the VoxelSize bindable.
        /// </summary>
        private LengthValue _voxelSize;
        /// <summary>
        /// The size is written on the view model the facade maps to this toy, which need not be
        /// this instance. The cast throws if that view model is of another type.
        /// </summary>
        private void UpdateCloudPointSize(double newVal)
        {
            ((CloudBundleViewModel)Facade.ViewModelForToy(Toy)).CloudPointSize = newVal;
            // A cosmetic change is raised for the bundle and for every cloud it holds, so all of
            // them redraw with the new point size.
            Facade.Building.OnToyCosmeticChange(Toy);
            // Every cloud the bundle holds gets its own cosmetic change, not only the bundle.
            foreach (var cloud in Toy.GetAllClouds())
            {
                Facade.Building.OnToyCosmeticChange(cloud);
            }
        }

        /// <summary>
        /// The voxelized point count is shown disabled while voxel creation is off.
        /// </summary>
        [Property(Group.VoxelCloud, true, 20, PropertyTemplate.TextReadOnlyLabelLeft)]
        public UlongValue VoxelPointCount
        {
            get
            {
                return _voxelPointCount ?? (_voxelPointCount = new UlongValue(() => Facade, () => Strings.Points,
                           DisplayPropertyTooltip.None, true)
                       {
                           DataSource = () => Toy.PointCountVoxelixed,
                           EnabledCheck = () => Toy.CreateVoxelizedCloud
                       });
            }
        }

        #endregion

        #region Menu items

        /// <summary>
        /// The three scan-related actions are appended after whatever the base menu contains.
        /// </summary>
        public override List<IUserAction> GetMenuItems()
        {
            // A new list from the base is extended here, so the order is base items first, then
            // offload, fit, and remove fits.
            var menuItems = base.GetMenuItems();
            menuItems.Add(new OffloadRawScanDataUserAction { Facade = Facade });
            menuItems.Add(new FitScanPassesUserAction(Facade));
            menuItems.Add(new RemoveScanPassFitsUserAction(Facade));
            return menuItems;
        }

        #endregion

        /// <summary>
        /// Collects the view models whose graphics depend on this bundle: the base set, plus the
        /// voxel cloud and the raw scan passes.
        /// </summary>
        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // The safety argument is not passed on; the base call always runs with its default.
            var vms = base.GraphicItemsIAffect();

            // When the facade returns no view model for the voxel cloud, nothing is added.
            var voxel = Facade.ViewModelForToy(Toy.GetVoxelReducedCloud());
            if (voxel != null)
                vms.Add(voxel);

            // Raw scan passes may come back as null, and passes without a view model are filtered
            // out before they are merged into the set.
            var scanPasses = Toy.GetRawScanPasses(true)?.Select(s => Facade.ViewModelForToy(s)).Where(vm => vm != null);
            // UnionWith keeps the set free of duplicates if a scan pass is already in it.
            if (scanPasses != null) vms.UnionWith(scanPasses);
            return vms;
        }

        #region Clipping Planes

        /// <summary>
        /// Wraps the clipping-plane buckets of the given bundles for prompting. For example, two
        /// bundles plus one other toy give counts of 2 and 3, so it throws. An empty list gives 0
        /// and 0, so it returns a wrapper over no buckets.
        /// </summary>
        public PromptInputsWrapper GetPromptInputsWrapper(List<Toy> toys)
        {
            var cbundles = toys.OfType<CloudBundle>().ToList();
            // Every toy must be a CloudBundle; a list that mixes in other toys throws instead of
            // silently leaving some out.
            if (cbundles.Count != toys.Count)
            {
                throw new InvalidOperationException("Only should be called with cloud bundles!");
            }

            // Each bundle contributes its own clipping-plane bucket, in the order the toys were
            // given.
            var bundles = cbundles.Select(t => t.GetClippingPlaneBucket()).ToList();




            // The step gets a delegate that returns the list built here, so it always works on
            // these clipping-plane buckets.
            return new PromptInputsWrapper(Facade, bundles, new List<IPromptStep> { new AddPlaneToInputBucketStep(() => bundles) }, () => Strings.Clipping_Planes, () => Strings.AddPlaneToInputBucketStep_AddPlaneToInputBucketStep_Add_Clipping_Plane);
        }

        #endregion
        
    }
}
