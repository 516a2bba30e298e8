/*
 * View model for a mesh toy. It keeps the facade's mesh count in step with its lifetime and
 * exposes draw-edges, face and vertex counts, a callout and colorization. The count is raised in
 * the public constructor and in Restore, and lowered in OnDispose. Colorization, tolerance and
 * statistics delegate to the view model of the toy's computable provider, found by
 * GetColorizationSettingsProvider. That provider is null when the mesh cannot have regional
 * values, and the color queries then fall back to black, an empty list or revision 1. The callout
 * class anchors at the middle vertex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.BusinessLogic.Models;
using System.Runtime.Serialization;
using UI.BusinessLogic.Commands.Base;
using UI.Interfaces.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class MeshToyViewModel : PhysicalToyViewModel<MeshToy>, IColorizedToyVm, IProvideColorizationSettingsViewModel, IHaveLinearToleranceValue
    {
        #region SERIALIZATION
        protected MeshToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue(DrawEdgesKey, out _drawEdges);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(DrawEdgesKey, _drawEdges);
        }

        #endregion

        public override void Restore()
        {
            base.Restore();
            // A restored view model counts as a mesh again, mirroring the public constructor.
            Facade.FacadeContentInfo.IncrementMeshCount();
        }

        const string DrawEdgesKey = "drawEdges";
        private bool _drawEdges;

        public MeshToyViewModel(MeshToy toy, IFacade facade)
            : base(toy, facade)
        {
            facade.FacadeContentInfo.IncrementMeshCount();
        }

        protected override void OnDispose()
        {
            // Balances the increment from the constructor or Restore, so the count returns to its
            // earlier value.
            Facade.FacadeContentInfo.DecrementMeshCount();
            base.OnDispose();
        }

        public bool DrawEdges
        {
            get { return _drawEdges; }
            set
            {
                // An unchanged value returns early, so no redraw is requested.
                if (value == _drawEdges) return;
                _drawEdges = value;
                _gfxPaneMgr?.UpdateGraphicsForObjects(this.Yield());
            }
        }

        private ContainerDetail _colorizationContainer;
        [Mapping.Container(Mapping.Group.Colorization, Mapping.Group.None, Mapping.MappingConstants.DefaultPriority, null, false, Order = 250)]
        public ContainerDetail ColorizationContainer => _colorizationContainer ?? (_colorizationContainer = new ContainerDetail() { IsExpanded = true });

        public IProvideColorizationSettingsViewModel GetColorizationSettingsProvider()
        {
            // Meshes without regional values have no provider, so every colorization member built
            // on this method sees null.
            if (!Toy.CanHaveRegionalValues()) return null;
            var provider = Toy.GetMyIComputable(false, true);
            // The as casts turn a provider that is not a Toy, or a view model that does not
            // provide colorization settings, into null.
            var providerVm = Facade.ViewModelForToy(provider as Toy);
            return providerVm as IProvideColorizationSettingsViewModel;
        }

        /// <summary>
        /// True only when a provider supplies tolerance settings. ColorBindable passes the inverse
        /// as a condition.
        /// </summary>
        private bool ColorSettingsVisible => ToleranceSettingsBindable != null;

        [Mapping.Property(Mapping.Group.None, true, Mapping.MappingConstants.DefaultPriority, null, Mapping.CompositeGroup.None, false, Order = 10, Intersectable = true, PreferedTemplate = Mapping.PropertyTemplate.ToyColorTemplate)]
        public override ColorBindable ColorBindable => _colorBindable ?? (_colorBindable = GetColorDisplayProperty(true, () => !ColorSettingsVisible, () => Strings.Use_Default, () => _usingSpecialColor));
        public override string IconResource => "MeshIcon";


        public override List<IUserAction> GetMenuItems()
        {
            var items = base.GetMenuItems();
            // Adds the mesh export action after the base menu items.
            items.Add(new ExportMeshUserAction { Facade = Facade });
            return items;
        }

        public override void OnComputed()
        {
            base.OnComputed();
            if (VisibilityState == VisibilityState.Visible)
            {
                //Scan Passes are not shown when computed mesh is
                var provider = Toy.GetParent() as CloudBundle;
                // Only when this mesh is visible and is its parent cloud bundle's computed output
                // are that bundle's scan passes hidden.
                if (provider != null && provider.IsToyMyComputedOutput(Toy))
                {
                    (Facade.ViewModelForToy(provider) as CloudBundleViewModel)?.HideScanPassesUsedInComputation();
                }
            }
        }

        /// <summary>
        /// The template is chosen once, on first access, by whether a provider exists, and the
        /// callout is then cached.
        /// </summary>
        public override ICalloutInformation CalloutInfo => _calloutInfo ??
            (_calloutInfo = new MeshToyCalloutInformation(Toy, GetColorizationSettingsProvider() != null ?  "RegionalValueStatisticsCalloutTemplate" : "MeshCalloutTemplate"));

        #region Colorization
        [Mapping.Property(Mapping.Group.None, true, Mapping.MappingConstants.DefaultPriority, null, Mapping.CompositeGroup.None, false, PreferedTemplate = Mapping.PropertyTemplate.ColorizerTemplate, Group = Mapping.Group.Colorization)]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;

        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable => GetColorizationSettingsProvider()?.ToleranceSettingsBindable;

        StatisticsBindable _summaryStatisticsBindable;
        /// <summary>
        /// Values are checked against GetToleranceDouble, which needs a provider.
        /// </summary>
        public StatisticsBindable SummaryStatisticsBindable => _summaryStatisticsBindable ?? (_summaryStatisticsBindable = new StatisticsBindable(Facade, () => Toy.ComputeRegionalValueStatistics(), val => GetToleranceDouble.IsOutsideTolerance(val)));

        private BoolValue _drawEdgesOption;
        [Refreshable]
        public BoolValue DrawEdgesOption =>
            _drawEdgesOption
            ?? (_drawEdgesOption = new BoolValue(() => UI.Localization.Strings.Draw_Edges, DisplayPropertyTooltip.None)
            {
                DataSource = () => DrawEdges,
                OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, this, "DrawEdges", _drawEdgesOption.BuildingValue, Toy)
            });

        UlongValue _faceCount;
        [Refreshable]
        public UlongValue FaceCount =>
            _faceCount ?? (_faceCount = new UlongValue(() => Facade, () => UI.Localization.Strings.Faces, DisplayPropertyTooltip.None, true)
            {
                DataSource = () => Toy.GetFaceCount()
            });

        UlongValue _vertexCount;
        [Refreshable]
        public UlongValue VertexCount =>
            _vertexCount ?? (_vertexCount = new UlongValue(() => Facade, () => UI.Localization.Strings.Vertices, DisplayPropertyTooltip.None, true)
            {
                DataSource = () => Toy.GetVertexCount()
            });

        #endregion

        #region Colorized Toy Members
        public List<double> GetValuesForColor()
        {
            // NaN entries are dropped, so the list can be shorter than the stored values. The
            // result is null if the mesh is not an NValueMesh or has no values.
            return
                (Toy.GetMeshReadOnly() as NValueMesh)?.Values?.Where(v => !double.IsNaN(v)).ToList();
        }

        public Color GetColor(double val)
        {
            // Black when there is no tolerance settings provider or colorizer.
            return ToleranceSettingsBindable?.Colorizer?.GetColor(val) ?? Color.Black;
        }

        public IList<Color> GetColors(IList<double> vals)
        {
            return ToleranceSettingsBindable?.Colorizer?.GetColors(vals) ?? new List<Color>();
        }

        public long GetColorRevision()
        {
            // When there is no colorizer, 1 is returned as the revision.
            return ToleranceSettingsBindable?.Colorizer?.RevisionLevel ?? 1;
        }
        #endregion

        #region Tolerance
        /// <summary>
        /// Both tolerance members assume a provider exists; for meshes without regional values the
        /// provider is null and the call throws.
        /// </summary>
        public ToleranceDouble GetToleranceDouble => GetColorizationSettingsProvider().GetToleranceDouble;

        public void SetToleranceDouble(ToleranceDouble newTolerance)
        {
            GetColorizationSettingsProvider().SetToleranceDouble(newTolerance);
        }
        #endregion
    }

    #region Callout Information
    /// <summary>
    /// Callout information for meshes; only the anchor point differs from the physical toy callout.
    /// </summary>
    public class MeshToyCalloutInformation : PhysicalToyCalloutInformation
    {
        public MeshToyCalloutInformation(PhysicalToy theToy, string template) : base(theToy, template)
        { }


        public override GARSALIA.Core.NVector GetAnchor()
        {
            // An invalid toy or a mesh with no vertices gives no anchor.
            if (!Toy.Valid)
            {
                return null;
            }
            MeshToy mesh = (MeshToy)Toy;
            if (!mesh.GetVertices().Any())
            {
                return null;
            }
            // Integer division picks the middle index, for example 5 vertices gives index 2 and 4
            // vertices also gives index 2.
            var vertIndex = mesh.GetVertices().Count / 2;
            return mesh.GetVertices()[vertIndex].GetNVector();
        }

    }
    #endregion
}
