using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;

namespace UI.BusinessLogic
{
    /// <summary>
    /// <see cref="IGraphicSettings"/>.
    /// </summary>
    [Serializable]
    public class GraphicSettings : ISerializable, IGraphicSettings
    {
        #region Member Data
        /// <summary>
        /// Written as "Schema" on every save, so a reload can tell which conversion steps the
        /// stored data still needs. Raise it when a saved format changes, and add a matching branch
        /// in Restore.
        /// </summary>
        private const int CurrentSchema = 1;
        /// <summary>
        /// Schema read from the stream. Zero when the stream was written before the value existed,
        /// which makes Restore apply the schema 0 conversion.
        /// </summary>
        private int _schema;

        /// <summary>
        /// Serial numbers read during deserialization and held until Restore can resolve them
        /// against the building's toys. Null once Restore has run.
        /// </summary>
        private HashSet<Guid> _tempVisColorbarProviders;
        /// <summary>
        /// Serial number to mode pairs held until Restore. Toys cannot be looked up while the
        /// object is still being deserialized.
        /// </summary>
        private Dictionary<Guid, ColorizationMode> _tempcustomColorizationModeToys;

        private DisplayMode _displayMode;
        private Projection _projectionMode;
        private bool _showAxisTriad;
        private bool _relativeToWorkingFrame;
        private bool _eyeDomeLightingEnabled;
        private bool _showFpsMeter;
        private bool _showProbes;
        private bool _autoArrangeCallouts;
        private bool _showCallouts;
        private bool _drawNormals;
        private bool _drawPointLabels;
        private bool _enableOrbitOperator;
        private CameraState _cameraState;

        /// <summary>
        /// Filled only from the "CameraViews" entry of older streams. It is never written back by
        /// GetObjectData, so it is lost after the next save.
        /// </summary>
        private readonly List<ISavedCameraView> _legacyCameraViews_ObsoleteDoNotUse;
        #endregion

        #region Properties
        /// <summary>
        /// <see cref="IGraphicSettings.VisibleColorbarProviders"/>.
        /// </summary>
        public GarsaliaThreadSafeHashSet<Toy> VisibleColorbarProviders { get; private set; }

        /// <summary>
        /// <see cref="IGraphicSettings.ToyColorizationSettings"/>
        /// </summary>
        public IDictionary<IRegionalValues, ColorizationMode> ToyColorizationSettings { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates new instance with default settings.
        /// </summary>
        public GraphicSettings(DisplayMode displayMode = DisplayMode.ShadedWithEdges, Projection projectionMode = Projection.Perspective)
        {

            _displayMode = displayMode;
            _projectionMode = projectionMode;
            _showAxisTriad = true;
            _eyeDomeLightingEnabled = true;
            _showProbes = true;
            _showCallouts = true;
            _enableOrbitOperator = true;

            // Default free-look camera placed at (100, -100, 100), looking along (-0.5, 0.5, -0.5)
            // back toward the origin, with +Z as up.
            _cameraState = CameraState.GetFreeLookCamera(new NVector(100, -100, 100), new NUnitVector(-0.5, 0.5, -0.5), new NUnitVector(0, 0, 1), 100);

            VisibleColorbarProviders = new GarsaliaThreadSafeHashSet<Toy>();
            ToyColorizationSettings = new GarsaliaThreadSafeDictionary<IRegionalValues, ColorizationMode>();
        }

        /// <summary>
        /// Creates an instance that is a clone of the indicated setting.
        /// </summary>
        public GraphicSettings(GraphicSettings source)
        {
            DisplayMode = source.DisplayMode;
            ProjectionMode = source.ProjectionMode;
            ShowAxisTriad = source.ShowAxisTriad;
            RelativeToWorkingFrame = source.RelativeToWorkingFrame;
            EyeDomeLightingEnabled = source.EyeDomeLightingEnabled;
            ShowFpsMeter = source.ShowFpsMeter;
            ShowProbes = source.ShowProbes;
            AutoArrangeCallouts = source.AutoArrangeCallouts;
            ShowCallouts = source.ShowCallouts;
            DrawNormals = source.DrawNormals;
            DrawPointLabels = source.DrawPointLabels;
            EnableOrbitOperator = source.EnableOrbitOperator;

            // Copies the camera state rather than sharing it, so changes to the clone's camera do
            // not reach the source.
            CameraState = source.CameraState == null ? null : new CameraState(source.CameraState);

            // New collections hold the same Toy references as the source. Only the containers are
            // separate.
            VisibleColorbarProviders = new GarsaliaThreadSafeHashSet<Toy>(source.VisibleColorbarProviders);
            // Built empty, then filled with AddRange, because the interface-typed property offers
            // no bulk add.
            ToyColorizationSettings = new GarsaliaThreadSafeDictionary<IRegionalValues, ColorizationMode>();
            ((GarsaliaThreadSafeDictionary<IRegionalValues, ColorizationMode>)ToyColorizationSettings).AddRange(source.ToyColorizationSettings);
        }

        /// <summary>
        /// Creates a new instance from deserialization.
        /// </summary>
        protected GraphicSettings(SerializationInfo info, StreamingContext context)
        {
            // These GetValue calls return a bool for whether the key was found. The result is
            // ignored here, so a missing key leaves the default value.
            info.GetValue("Schema", out _schema);

            info.GetValue("DisplayMode", out _displayMode);
            info.GetValue("ProjectionMode", out _projectionMode);
            info.GetValue("TriadVisible", out _showAxisTriad);
            info.GetValue("RelativeToWorkingFrame", out _relativeToWorkingFrame);
            // Settings that default to true in the public constructor are forced back to true when
            // the key is absent. This keeps older files from turning them off.
            if (!info.GetValue("EyeDomeLighting", out _eyeDomeLightingEnabled)) { _eyeDomeLightingEnabled = true; }
            info.GetValue("ShowFpsMeter", out _showFpsMeter);
            if (!info.GetValue("ShowProbes", out _showProbes)) { _showProbes = true; }
            info.GetValue("AutoArrangeCallouts", out _autoArrangeCallouts);
            if (!info.GetValue("ShowCallouts", out _showCallouts)) { _showCallouts = true; }
            info.GetValue("DrawNormals", out _drawNormals);
            info.GetValue("DrawPointLabels", out _drawPointLabels);
            if (!info.GetValue("EnableOrbitOperator", out _enableOrbitOperator)) { _enableOrbitOperator = true; }
            info.GetValue("CameraState", out _cameraState);

            // The colorbar and colorization sets arrive keyed by serial number. The live
            // collections below stay empty until Restore fills them.
            info.GetValue("ToyColorizationSettings", out _tempcustomColorizationModeToys);
            info.GetValue("ColorBarVisSettings", out _tempVisColorbarProviders);

            // Created empty so the object can be used before Restore, for example by
            // CurrentColorizationMode.
            VisibleColorbarProviders = new GarsaliaThreadSafeHashSet<Toy>();
            ToyColorizationSettings = new GarsaliaThreadSafeDictionary<IRegionalValues, ColorizationMode>();


            info.GetValue("CameraViews", out _legacyCameraViews_ObsoleteDoNotUse);
        }

        #region ISerializable Implementation
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Always writes the current schema, not the one that was read, since the in-memory
            // data has already been converted by Restore.
            info.AddValue("Schema", CurrentSchema);

            info.AddValue("DisplayMode", _displayMode);
            info.AddValue("ProjectionMode", _projectionMode);
            info.AddValue("TriadVisible", _showAxisTriad);
            info.AddValue("RelativeToWorkingFrame", _relativeToWorkingFrame);
            info.AddValue("EyeDomeLighting", _eyeDomeLightingEnabled);
            info.AddValue("ShowFpsMeter", _showFpsMeter);
            info.AddValue("ShowProbes", _showProbes);
            info.AddValue("AutoArrangeCallouts", _autoArrangeCallouts);
            info.AddValue("ShowCallouts", _showCallouts);
            info.AddValue("DrawNormals", _drawNormals);
            info.AddValue("DrawPointLabels", _drawPointLabels);
            info.AddValue("EnableOrbitOperator", _enableOrbitOperator);
            info.AddValue("CameraState", _cameraState);

            // Keys are stored as serial numbers, so every colorization key must be a Toy. A key of
            // another type throws InvalidCastException during save.
            info.AddValue("ToyColorizationSettings", ToyColorizationSettings.ToDictionary(entry => ((Toy)entry.Key).SerialNumber, entry => entry.Value));
            // Saved as serial numbers because toys are re-resolved through the building on load.
            info.AddValue("ColorBarVisSettings", VisibleColorbarProviders.Select((toy) => toy.SerialNumber).ToHashSet());
        }
        #endregion


        /// <summary>
        /// Restores serialized elements.
        /// </summary>
        public void Restore(IFacade facade)
        {
            // A null set means Restore already ran, so the call does nothing.
            if (_tempVisColorbarProviders == null)
            {
                // This has already been restored, and constitutes a developer error if we continue
                return;
            }

            // Every stored serial number must exist in this table. An id for a toy no longer in
            // the building throws KeyNotFoundException from the indexer.
            var lookupTable = ((Building)facade.Building).GenerateSerialNumberDictionaryForAllToys();


            //Update VisibleColorbarProviders--same for both schemas.
            foreach (var id in _tempVisColorbarProviders)
            {
                // Add takes no effect on a toy that is already present.
                VisibleColorbarProviders.Add(lookupTable[id]);
            }
            // Cleared at this point, so a repeated call stops at the guard above even if the
            // colorization step later fails.
            _tempVisColorbarProviders = null;
            // Only data saved before schema 1 goes through this step. For files written at schema
            // 1 or later, it is skipped.
            if (_schema < 1)
            {
                //From Schema 0 onwards: We are not allowing SurfaceComparison points from any machine to be visible.
                VisibleColorbarProviders.ExceptWith(
               VisibleColorbarProviders.Where(
                   providersToy => providersToy is GeometryConstruction geom && ViewModels.Toys.SurfaceComparisonPointViewModel.IsSurfaceComparisonPoint(geom)
               )
           );
            }

            //update Toy Colorization
            foreach (var kvp in _tempcustomColorizationModeToys)
            {
                // The double cast compiles for any Toy but throws InvalidCastException if that toy
                // does not implement IRegionalValues. Add also throws if the key is already
                // present.
                ToyColorizationSettings.Add((IRegionalValues)(object)lookupTable[kvp.Key], kvp.Value);
            }
            _tempcustomColorizationModeToys = null;
        }

        #endregion

        /// <summary>
        /// <see cref="IGraphicSettings.CurrentColorizationMode(IRegionalValues)"/>
        /// </summary>
        public ColorizationMode CurrentColorizationMode(IRegionalValues colorizableToy)
        {
            // Toys with no entry report Colored, the default mode, which is why Colored is
            // never stored.
            ColorizationMode mode;
            return ToyColorizationSettings.TryGetValue(colorizableToy, out mode) ? mode : ColorizationMode.Colored;
        }

        /// <summary>
        /// Keeps the dictionary holding only non-default modes. Setting Colored removes an
        /// entry, and an unchanged mode writes nothing. The lock covers the read and the write
        /// together, so they act as one step.
        /// </summary>
        public void SetColorizationMode(IRegionalValues colorableToy, ColorizationMode mode)
        {
            lock (ToyColorizationSettings)
            {
                if (ToyColorizationSettings.TryGetValue(colorableToy, out var oldMode))
                {
                    // we have an existing setting for this toy

                    if (mode == oldMode)
                    {
                        // setting hasn't changed, no need to update the dictionary.
                        return;
                    }

                    // this means reset to default, not track.
                    if (mode == ColorizationMode.Colored)
                    {
                        // remove from dictionary since back to default
                        ToyColorizationSettings.Remove(colorableToy);
                        // Colored after a stored other mode removes the entry rather than
                        // storing Continuous.
                        return;
                    }

                    // change color mode
                    ToyColorizationSettings[colorableToy] = mode;
                }
                else
                {
                    //setting continuous doesn't modify the dictionary, as it is the default behavior.
                    if (mode != ColorizationMode.Colored)
                    {
                        // First non-default mode for this toy.
                        ToyColorizationSettings.Add(colorableToy, mode);
                    }
                }
            }
        }

        #region IGraphicSettings Implementation
        public DisplayMode DisplayMode
        {
            get { return _displayMode; }
            set { _displayMode = value; }
        }

        public Projection ProjectionMode
        {
            get { return _projectionMode; }
            set { _projectionMode = value; }
        }

        public bool ShowAxisTriad
        {
            get => _showAxisTriad;
            set => _showAxisTriad = value;
        }

        public bool RelativeToWorkingFrame
        {
            get => _relativeToWorkingFrame;
            set => _relativeToWorkingFrame = value;
        }

        public bool EyeDomeLightingEnabled
        {
            get { return _eyeDomeLightingEnabled; }
            set { _eyeDomeLightingEnabled = value; }
        }

        public bool ShowFpsMeter
        {
            get { return _showFpsMeter; }
            set { _showFpsMeter = value; }
        }

        /// <summary>
        /// Indicates whether probes should be shown in the 3D ViewPane
        /// </summary>
        public bool ShowProbes
        {
            get { return _showProbes; }
            set { _showProbes = value; }
        }

        /// <summary>
        /// Indicates whether callouts should automatically arrange themselves.
        /// </summary>
        public bool AutoArrangeCallouts
        {
            get { return _autoArrangeCallouts; }
            set { _autoArrangeCallouts = value; }
        }

        /// <summary>
        /// Indicates whether callouts should be shown in the 3d view.
        /// </summary>
        public bool ShowCallouts
        {
            get { return _showCallouts; }
            set { _showCallouts = value; }
        }

        /// <summary>
        /// Indicates whether normal vectors will be drawn for each toy.
        /// </summary>
        public bool DrawNormals
        {
            get { return _drawNormals; }
            set { _drawNormals = value; }
        }

        /// <summary>
        /// Indicates whether a labels will be drawn for each toy.
        /// </summary>
        public bool DrawPointLabels
        {
            get { return _drawPointLabels; }
            set { _drawPointLabels = value; }
        }


        /// <summary>
        /// Indicates whether raise the archball when the mouse goes down
        /// so the user can easily orbit around the 3d graphics
        /// </summary>
        public bool EnableOrbitOperator
        {
            get => _enableOrbitOperator;
            set => _enableOrbitOperator = value;
        }

        public CameraState CameraState
        {
            get => _cameraState;
            set => _cameraState = value;
        }

        /// <summary>
        /// Null for settings not built from a stream that contained "CameraViews".
        /// </summary>
        public List<ISavedCameraView> LegacyCameraViews_ObsoleteDoNotUse => _legacyCameraViews_ObsoleteDoNotUse;

        #endregion
    }
}
