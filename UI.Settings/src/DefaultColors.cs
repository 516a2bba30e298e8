/*
 * Holds a default display colour for each kind of toy plus a CAD back-face colour, and saves and
 * restores them by hand through ISerializable. Each toy colour setter also writes the colour into
 * the Settings dictionary under the toy's type when SetProperty reports a change.
 * GetInitialColorForToyType reads that dictionary and matches a type or any subclass of a key.
 * Both constructors run CommonInit first, which creates the dictionary and applies SetDefaults.
 * The deserializing constructor then overwrites only the colours it reads from the stored data.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Newtonsoft.Json;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Settings.Base;

namespace UI.Settings
{
    /// <summary>
    /// Since technically these are user colors, it might be a good idea to keep these around after an update.
    /// That means this class has to be JSON serializable.
    /// </summary>
    [Setting(SettingType.Application)]
    [Serializable]
    public class DefaultColors : ResettableSettingsBase, ISerializable
    {
        /// <summary>
        /// Filled only by the toy colour setters. Writing a backing field directly would leave the
        /// matching entry out of step with the property.
        /// </summary>
        public GarsaliaThreadSafeDictionary<Type, Color> Settings { get; private set; }

        #region Cosmetic Colors

        /// <summary>
        /// Kept out of the Settings dictionary. Only this property stores it, so
        /// GetInitialColorForToyType never returns it.
        /// </summary>
        private Color _cadBackFaceColor;
        public Color CadBackFaceColor
        {
            get => _cadBackFaceColor;
            set => SetProperty(ref _cadBackFaceColor, value);
        }
        #endregion
        private Color _angularDimensionColor;
        public Color AngularDimensionColor
        {
            get => _angularDimensionColor;
            set
            {
                // The dictionary is updated only on a change. A dictionary entry therefore always
                // matches its property once the property has been set through this setter.
                if (SetProperty(ref _angularDimensionColor, value))
                    Settings[typeof(AngularDimensionToy)] = _angularDimensionColor;
            }
        }

        #region Toy Colors

        private Color _cadToyColor;
        public Color CadToyColor
        {
            get => _cadToyColor;
            set
            {
                if (SetProperty(ref _cadToyColor, value))
                    Settings[typeof(CADToy)] = _cadToyColor;
            }
        }

        private Color _cadFeatureToyColor;
        public Color CadFeatureToyColor
        {
            get => _cadFeatureToyColor;
            set
            {
                if (SetProperty(ref _cadFeatureToyColor, value))
                    Settings[typeof(CADFeatureToy)] = _cadFeatureToyColor;
            }
        }
        private Color _circleToyColor;
        public Color CircleToyColor
        {
            get => _circleToyColor;
            set
            {
                if (SetProperty(ref _circleToyColor, value))
                    Settings[typeof(CircleToy)] = _circleToyColor;
            }
        }

        private Color _cloudToyColor;
        public Color CloudToyColor
        {
            get => _cloudToyColor;
            set
            {
                if (SetProperty(ref _cloudToyColor, value))
                    Settings[typeof(CloudToy)] = _cloudToyColor;
            }
        }

        private Color _coneToyColor;
        public Color ConeToyColor
        {
            get => _coneToyColor;
            set
            {
                if (SetProperty(ref _coneToyColor, value))
                    Settings[typeof(ConeToy)] = _coneToyColor;
            }
        }

        private Color _cylinderToyColor;
        public Color CylinderToyColor
        {
            get => _cylinderToyColor;
            set
            {
                if (SetProperty(ref _cylinderToyColor, value))
                    Settings[typeof(CylinderToy)] = _cylinderToyColor;
            }
        }

        private Color _ellipseToyColor;
        public Color EllipseToyColor
        {
            get => _ellipseToyColor;
            set
            {
                if (SetProperty(ref _ellipseToyColor, value))
                    Settings[typeof(EllipseToy)] = _ellipseToyColor;
            }
        }

        private Color _frameToyColor;
        public Color FrameToyColor
        {
            get => _frameToyColor;
            set
            {
                if (SetProperty(ref _frameToyColor, value))
                    Settings[typeof(FrameToy)] = _frameToyColor;
            }
        }

        private Color _linearDimensionColor;
        public Color LinearDimensionColor
        {
            get => _linearDimensionColor;
            set
            {
                if (SetProperty(ref _linearDimensionColor, value))
                    Settings[typeof(LinearDimensionToy)] = _linearDimensionColor;
            }
        }

        private Color _lineToyColor;
        public Color LineToyColor
        {
            get => _lineToyColor;
            set
            {
                if (SetProperty(ref _lineToyColor, value))
                    Settings[typeof(LineToy)] = _lineToyColor;
            }
        }

        private Color _meshToyColor;
        public Color MeshToyColor
        {
            get => _meshToyColor;
            set
            {
                if (SetProperty(ref _meshToyColor, value))
                    Settings[typeof(MeshToy)] = _meshToyColor;
            }
        }

        private Color _paraboloidToyColor;
        public Color ParaboloidToyColor
        {
            get => _paraboloidToyColor;
            set
            {
                if (SetProperty(ref _paraboloidToyColor, value))
                    Settings[typeof(ParaboloidToy)] = _paraboloidToyColor;
            }
        }

        private Color _planeToyColor;
        public Color PlaneToyColor
        {
            get => _planeToyColor;
            set
            {
                if (SetProperty(ref _planeToyColor, value))
                    Settings[typeof(PlaneToy)] = _planeToyColor;
            }
        }

        private Color _pointToyColor;
        public Color PointToyColor
        {
            get => _pointToyColor;
            set
            {
                if (SetProperty(ref _pointToyColor, value))
                    Settings[typeof(PointToy)] = _pointToyColor;
            }
        }

        private Color _pointGroupToyColor;
        public Color PointGroupToyColor
        {
            get => _pointGroupToyColor;
            set
            {
                if (SetProperty(ref _pointGroupToyColor, value))
                    Settings[typeof(PointGroupToy)] = _pointGroupToyColor;
            }
        }

        private Color _slotToyColor;
        public Color SlotToyColor
        {
            get => _slotToyColor;
            set
            {
                if (SetProperty(ref _slotToyColor, value))
                    Settings[typeof(SlotToy)] = _slotToyColor;
            }
        }

        private Color _sphereToyColor;
        public Color SphereToyColor
        {
            get => _sphereToyColor;
            set
            {
                if (SetProperty(ref _sphereToyColor, value))
                    Settings[typeof(SphereToy)] = _sphereToyColor;
            }
        }

        private Color _torusToyColor;
        public Color TorusToyColor
        {
            get => _torusToyColor;
            set
            {
                if (SetProperty(ref _torusToyColor, value))
                    Settings[typeof(TorusToy)] = _torusToyColor;
            }
        }

        /// <summary>
        /// A new instance has a fresh dictionary and the colours from SetDefaults.
        /// </summary>
        public DefaultColors()
        {
            CommonInit();
        }

        /// <summary>
        /// Used by the formatter when restoring saved colours.
        /// </summary>
        protected DefaultColors(SerializationInfo info, StreamingContext context)
        {
            // Must come first. The setters below write into Settings, which would otherwise not
            // exist yet, and the defaults cover any colour the stored data does not supply.
            CommonInit();
            // Read straight into the field, because the back-face colour has no dictionary entry
            // to keep in step.
            info.GetValue("CadBackFaceColor", ref _cadBackFaceColor);
            // One scratch value is reused for every read. Color is a struct, so each assignment
            // copies it and the properties stay independent.
            var col = default(Color);
            // A colour is assigned only when GetValue returns true. Otherwise the default from
            // CommonInit and its dictionary entry stay as they were.
            if (info.GetValue("AngularDimensionColor", ref col))
                AngularDimensionColor = col;
            if (info.GetValue("CadToyColor", ref col))
                CadToyColor = col;
            if (info.GetValue("CadFeatureToyColor", ref col))
                CadFeatureToyColor = col;
            if (info.GetValue("CircleToyColor", ref col))
                CircleToyColor = col;
            if (info.GetValue("CloudToyColor", ref col))
                CloudToyColor = col;
            if (info.GetValue("ConeToyColor", ref col))
                ConeToyColor = col;
            if (info.GetValue("CylinderToyColor", ref col))
                CylinderToyColor = col;
            if (info.GetValue("EllipseToyColor", ref col))
                EllipseToyColor = col;
            if (info.GetValue("FrameToyColor", ref col))
                FrameToyColor = col;
            if (info.GetValue("LinearDimensionColor", ref col))
                LinearDimensionColor = col;
            if (info.GetValue("LineToyColor", ref col))
                LineToyColor = col;
            if (info.GetValue("MeshToyColor", ref col))
                MeshToyColor = col;
            if (info.GetValue("ParaboloidToyColor", ref col))
                ParaboloidToyColor = col;
            if (info.GetValue("PlaneToyColor", ref col))
                PlaneToyColor = col;
            if (info.GetValue("PointToyColor", ref col))
                PointToyColor = col;
            if (info.GetValue("PointGroupToyColor", ref col))
                PointGroupToyColor = col;
            if (info.GetValue("SlotToyColor", ref col))
                SlotToyColor = col;
            if (info.GetValue("SphereToyColor", ref col))
                SphereToyColor = col;
            if (info.GetValue("TorusToyColor", ref col))
                TorusToyColor = col;
        }

        #endregion

        /// <summary>
        /// Writes all twenty colours under the same keys the deserializing constructor reads.
        /// Renaming a key on only one side would stop that colour from being restored.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CadBackFaceColor", CadBackFaceColor);
            info.AddValue("AngularDimensionColor", AngularDimensionColor);
            info.AddValue("CadToyColor", CadToyColor);
            info.AddValue("CadFeatureToyColor", CadFeatureToyColor);
            info.AddValue("CircleToyColor", CircleToyColor);
            info.AddValue("CloudToyColor", CloudToyColor);
            info.AddValue("ConeToyColor", ConeToyColor);
            info.AddValue("CylinderToyColor", CylinderToyColor);
            info.AddValue("EllipseToyColor", EllipseToyColor);
            info.AddValue("FrameToyColor", FrameToyColor);
            info.AddValue("LinearDimensionColor", LinearDimensionColor);
            info.AddValue("LineToyColor", LineToyColor);
            info.AddValue("MeshToyColor", MeshToyColor);
            info.AddValue("ParaboloidToyColor", ParaboloidToyColor);
            info.AddValue("PlaneToyColor", PlaneToyColor);
            info.AddValue("PointToyColor", PointToyColor);
            info.AddValue("PointGroupToyColor", PointGroupToyColor);
            info.AddValue("SlotToyColor", SlotToyColor);
            info.AddValue("SphereToyColor", SphereToyColor);
            info.AddValue("TorusToyColor", TorusToyColor);
        }

        private void CommonInit()
        {
            // Replaced on every call, so an old dictionary is dropped rather than cleared.
            Settings = new GarsaliaThreadSafeDictionary<Type, Color>();

            SetDefaults();
        }

        public void SetDefaults()
        {
            // Alpha 255 makes the colour fully opaque.
            CadBackFaceColor = Color.FromArgb(255, 255, 0, 255); // (R255 G000 B255) - DefectiveMagenta

            // Assigned through the properties so each changed default also refreshes its
            // dictionary entry. Calling SetDefaults later resets the user's colours and the
            // dictionary together.
            AngularDimensionColor = Color.Gold;
            CadToyColor = Color.LightBlue;
            CadFeatureToyColor = Color.DarkCyan;
            CircleToyColor = Color.MediumAquamarine;
            CloudToyColor = Color.Magenta;
            ConeToyColor = Color.LawnGreen;
            CylinderToyColor = Color.ForestGreen;
            EllipseToyColor = Color.HotPink;
            FrameToyColor = Color.Yellow;
            LinearDimensionColor = Color.Gold;
            LineToyColor = Color.Olive;
            MeshToyColor = Color.Coral;
            ParaboloidToyColor = Color.Plum;
            PlaneToyColor = Color.Aqua;
            PointToyColor = Color.GreenYellow;
            PointGroupToyColor = Color.CornflowerBlue;
            SlotToyColor = Color.Teal;
            SphereToyColor = Color.Brown;
            TorusToyColor = Color.Chocolate;
        }

        public Color GetInitialColorForToyType(Type toyType)
        {
            // Matches the type itself or any base class that is a key. For example, a class
            // derived from CircleToy gets the CircleToy colour. If several keys match, the result
            // is whichever entry the dictionary enumerates first.
            var match = Settings.FirstOrDefault(entry => toyType == entry.Key || toyType.IsSubclassOf(entry.Key));
            // With no match, FirstOrDefault yields a default pair whose Key is null.
            if (match.Key != null)
                return match.Value;

            // These three types get a transparent colour when no dictionary entry matches them.
            if (toyType == typeof(UnknownToy) || toyType == typeof(ArcToy) || toyType == typeof(CADFeatureToy))
                return Color.Transparent;

            // Any other unmatched type falls back to Snow.
            return Color.Snow;
        }
    }
}
