/*
 * Holds the report options for report items as view models, and exposes each option to the UI as a
 * lazily built display property. The abstract ReportItemOptionsToyViewModel keeps the option
 * values in an int-keyed dictionary that is serialized, plus a display-property cache keyed by the
 * same ints that is rebuilt after load. Each derived level adds its own options through a private
 * CommonInit. Those levels are page break, then reporting frame, then details and
 * out-of-tolerance, then the summary and graph options of the concrete item types. Constructors
 * run these CommonInit calls base first. After deserialization, RestoreContext repeats them in the
 * same order, then writes values migrated from older files over the defaults. A display getter may
 * only index a key after its CommonInit has registered that key.
 */
#region Using Directives
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;
#endregion Using Directives

namespace UI.BusinessLogic.ViewModels.Toys.ReportOptions
{
    /// <summary>
    /// Adds summary (on by default) and error graph (off) to the details, page-break and frame
    /// options. It also adds a high/low points flag that lives in its own field and is serialized
    /// under its own key rather than in the options dictionary.
    /// </summary>
    [Serializable]
    public class ComparsionReportItemOptionsViewModel 
        : ReportItemOptionsDetailsAndReportingFrameToyViewModel
    {
        #region Fields (2) 

        /// <summary>
        /// Not part of the options dictionary. SetViewModelPropertyCommand reaches it through the
        /// string name given in ShowHighLowPointsDisplay, so renaming the field means changing that
        /// string too.
        /// </summary>
        private bool _showHighLowPoints;
        /// <summary>
        /// Not written by GetObjectData, so it is null after load and is rebuilt on the first read
        /// of ShowHighLowPointsDisplay.
        /// </summary>
        private BoolValue _showHighLowPointsDisplay;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// The base constructors run first and each calls its own private CommonInit. By the time
        /// this body runs, StartNewPage, the reporting-frame key, ShowDetails and
        /// ShowOutOfToleranceOnly are already present.
        /// </summary>
        public ComparsionReportItemOptionsViewModel(ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            // Adds the summary and graph keys last, on top of what the base levels registered.
            CommonInit();
        }

        /// <summary>
        /// The serialization constructor does not call CommonInit. Defaults and display keys are
        /// added in RestoreContext once the toy and facade are available.
        /// </summary>
        protected ComparsionReportItemOptionsViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
            // This key must match the one written in GetObjectData, or the value is lost on load.
            info.GetValue("ShowHighLowPoints", out _showHighLowPoints);
        }

        #endregion Constructors 

        #region Methods (5) 

        // Public Methods (3) 

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written after the base data so the options dictionary and this flag travel together
            // in one record.
            info.AddValue("ShowHighLowPoints", _showHighLowPoints);
        }

        /// <summary>
        /// On load the chain of base overrides runs first and applies the StartNewPage and
        /// ShowDetails migrations before this class adds anything.
        /// </summary>
        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // Restored summary and graph values survive because AddReportOptionIfNotExisting skips
            // existing keys. The display keys, which are never serialized, are what must be
            // registered again here.
            CommonInit();
        }

        // Properties (1) 

        public bool ShowHighLowPoints
        {
            // Read-only from outside. Changes arrive through the command built by
            // ShowHighLowPointsDisplay.
            get { return _showHighLowPoints; }
        }

        // Private Methods (2) 

        private void CommonInit()
        {
            // Defaults to true for this item, whereas the geometry construction item defaults the
            // summary to false.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary, true);
            // Registers a null placeholder, so ShowSummaryValue can index the display cache
            // without a KeyNotFoundException.
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary);


            // The error graph starts off for every item type in this file.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph);
        } 
        #endregion Methods 
        #region Mapped Properties (4) 

        /// <summary>
        /// Tagged to the bool options group with 30. The other values used in the file are 10 for
        /// details, 40 for graph and 50 for high/low points.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 30, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowSummaryValue
        {
            get
            {
                // Built on first access by GetBoolValue in the base class, which needs the
                // ShowSummary key registered by CommonInit.
                return GetShowSummaryDisplayProperty();
            }
        }

        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 40, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowGraphValue
        {
            get
            {
                // The label comes from Strings.Error_Graph, and the value is the ShowGraph option.
                return GetShowErrorGraphDisplayProperty();
            }
        }

        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 50, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowHighLowPointsDisplay
        {
            get 
            {
                // Built once and reused, so the DataSource and command below stay bound to this
                // instance.
                if (_showHighLowPointsDisplay == null)
                {
                    // DataSource reads the field directly. A user change goes through
                    // SetViewModelPropertyCommand on a one-item list holding this Toy, with the
                    // toy view model itself chosen as the target.
                    _showHighLowPointsDisplay = new BoolValue(
                        () => Strings.HighLowPoints
                        , DisplayPropertyTooltip.None)
                    {
                        DataSource = () => _showHighLowPoints
                        , CommandWhenChanged = (value) => new SetViewModelPropertyCommand(
                            Facade, this.GetPropOrField("_showHighLowPoints")
                            , Toy.YieldList<GARSALIA.Data.Framework.Toy>(), toyVm => toyVm , value, null)
                    };
                }

                // The same BoolValue is returned on every later call.
                return _showHighLowPointsDisplay;
            }
        } 

        #endregion Mapped Properties 
    }

    /// <summary>
    /// Page-break options plus an Edit button that opens the drawing editor for the item this
    /// options toy reports on.
    /// </summary>
    [Serializable]
    public class EditableReportItemOptionsPageBreakToyViewModel 
        : ReportItemOptionsPageBreakToyViewModel
    {
        /// <summary>
        /// Created on the first read of EditTemplate and reused afterwards.
        /// </summary>
        private ButtonValue _editTemplate;

        /// <summary>
        /// Adds no options of its own. StartNewPage comes from the page-break base constructor.
        /// </summary>
        public EditableReportItemOptionsPageBreakToyViewModel(GARSALIA.Data.Metrology.ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
        }

        /// <summary>
        /// Has no own serialized state. Defaults come back through the base RestoreContext.
        /// </summary>
        protected EditableReportItemOptionsPageBreakToyViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
        }

        /// <summary>
        /// Group.None keeps this button out of the bool options group. The template name shows it
        /// without a label.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(UI.BusinessLogic.Mapping.Group.None
        , true, 1, "ButtonNoLabel")]
        public ButtonValue EditTemplate
        {
            get
            {
                if (_editTemplate == null)
                {
                    // Both text lambdas return Strings.Edit.
                    _editTemplate = new ButtonValue(() => Strings.Edit ,() => Strings.Edit
                                    , DisplayPropertyTooltip.None
                                    , HorizontalAlignment.Left)
                    {
                        OnUserClicked = () =>
                        {
                            // The options toy's parent is expected to be the report item. The as
                            // cast gives null for any other parent.
                            var rio = Toy.GetParent() as ReportItemToy;
                            // itemToReport is null when the parent is not a ReportItemToy or the
                            // reported item is not a DrawingToy, and that null is passed straight
                            // to ShowEditor.
                            var itemToReport = rio?.GetItemToReport() as DrawingToy;

                            // The drawing manager is resolved from the static injector at click
                            // time, not when the button is built.
                            ViewModels.Base.GarsaliaLightVmBase.Injector
                            .GetInstance<UI.Interfaces.Reports.IDrawingManager>()
                            .ShowEditor(itemToReport);
                            
                            // Returns null, as the frame button's click handler does too.
                            return null;
                        }
                    };
                }
                
                return _editTemplate;
            }
        }

    }

    /// <summary>
    /// Same option set as the comparison item without high/low points. Summary defaults to off
    /// here, and two option values from older files are migrated.
    /// </summary>
    [Serializable]
    public class GeometryConstructionReportItemOptionsViewModel
        : ReportItemOptionsDetailsAndReportingFrameToyViewModel
    {
        #region Constructors (2) 

        /// <summary>
        /// The base constructors register StartNewPage, the frame key, ShowDetails and
        /// ShowOutOfToleranceOnly before CommonInit adds summary and graph.
        /// </summary>
        public GeometryConstructionReportItemOptionsViewModel(ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            CommonInit();
        }

        /// <summary>
        /// The base constructor also reads the older "ShowDetails" key. A file may therefore carry
        /// two old details values, and RestoreContext settles which one wins.
        /// </summary>
        protected GeometryConstructionReportItemOptionsViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
            // These key names come from older saved files. When a key is absent the nullable field
            // stays null and no migration happens.
            info.GetValue("ShowFitSummary", out _oldFileShowSummaryOption);
            // This value is applied after the base level has applied "ShowDetails". So for a file
            // holding ShowDetails=false and ShowFitDetails=true, ShowDetails ends up true.
            info.GetValue("ShowFitDetails", out _oldFileShowDetailsOption);
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            // The base restore runs first so every key the base classes register exists before
            // this class adds its own options and migrates old values.
            base.RestoreContext(toy, facade);
            // Adds summary (false) and graph (false) only where they are missing.
            CommonInit();

            // Old-file values are applied after CommonInit, so they replace the defaults it
            // inserted. Clearing them afterwards means a later RestoreContext cannot overwrite
            // what the user changed since.
            if(_oldFileShowSummaryOption.HasValue)
            {
                // Boxing a bool? that has a value boxes the plain bool, so the (bool) cast in
                // GetBoolValue's DataSource still succeeds.
                SetReportOption(
                    (int)Options.ShowSummary
                    , _oldFileShowSummaryOption);
                // Cleared so that a later RestoreContext on the same instance does not write the
                // old value again.
                _oldFileShowSummaryOption = null;
            }
            // Runs after the base level's own ShowDetails migration, so this value takes
            // precedence.
            if(_oldFileShowDetailsOption.HasValue)
            {
                SetReportOption(
                    (int)Options.ShowDetails
                    , _oldFileShowDetailsOption);
                _oldFileShowDetailsOption = null;
            }
        } 

        #endregion Methods 
        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // Off by default for this item. The comparison, network, points-to-points and quick
            // alignment items default it to true.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary);


            // The graph is also off by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph);
        } 
        #endregion Methods 
        #region Mapped Properties (2) 

        /// <summary>
        /// Built on first access by the base getter, from the key that CommonInit has registered.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 30, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowSummaryValue
        {
            get
            {
                return GetShowSummaryDisplayProperty();
            }
        }

        /// <summary>
        /// Uses the error-graph label over the ShowGraph option value.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 40, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowGraphValue
        {
            get
            {
                return GetShowErrorGraphDisplayProperty();
            }
        }        

        #endregion Mapped Properties 
        #region Fields (2) 

        /// <summary>
        /// Stays null unless the old key was in the file. It is cleared once applied, after which
        /// only the dictionary holds the value.
        /// </summary>
        private bool? _oldFileShowSummaryOption;
        /// <summary>
        /// Filled from "ShowFitDetails" and applied after the base level's ShowDetails migration.
        /// </summary>
        private bool? _oldFileShowDetailsOption;

        #endregion Fields 
    } // GeometryConstructionReportItemOptionsViewModel

    /// <summary>
    /// Details, out-of-tolerance, page-break and frame options, plus summary (on by default) and
    /// error graph (off).
    /// </summary>
    [Serializable]
    public class NetworkAlignmentReportItemOptionsViewModel
        : ReportItemOptionsDetailsAndReportingFrameToyViewModel
    {
        #region Constructors (2) 

        /// <summary>
        /// CommonInit runs after the base constructors have added their keys.
        /// </summary>
        public NetworkAlignmentReportItemOptionsViewModel(ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            CommonInit();
        }

        /// <summary>
        /// Has no own serialized keys. The base constructors read the dictionary and the older
        /// ShowDetails and StartNewPage values.
        /// </summary>
        protected NetworkAlignmentReportItemOptionsViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // Registers the display keys again, because the display cache is empty after load.
            CommonInit();
        } 

        #endregion Methods 
        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // A summary saved as false in the file stays false. The true default only fills a
            // missing key.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary, true);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary);


            // The graph is off by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph);
        } 
        #endregion Methods 
        #region Mapped Properties (2) 

        /// <summary>
        /// Shares the bool options group with details and graph.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 30, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowSummaryValue
        {
            get
            {
                return GetShowSummaryDisplayProperty();
            }
        }

        /// <summary>
        /// Reads the ShowGraph value through the error-graph display property.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 40, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowGraphValue
        {
            get
            {
                return GetShowErrorGraphDisplayProperty();
            }
        }   

        #endregion Mapped Properties 
    } // NetworkAlignmentReportItemOptionsViewModel

    /// <summary>
    /// Same options and defaults as the network alignment item: summary on, graph off.
    /// </summary>
    [Serializable]
    public class PointsToPointsAlignmentReportItemOptionsViewModel
        : ReportItemOptionsDetailsAndReportingFrameToyViewModel
    {
        #region Constructors (2) 

        public PointsToPointsAlignmentReportItemOptionsViewModel(ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            // Runs after the page-break, frame and details levels have set their keys.
            CommonInit();
        }

        /// <summary>
        /// Adds nothing to the serialized state.
        /// </summary>
        protected PointsToPointsAlignmentReportItemOptionsViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // Called after base.RestoreContext, so defaults never replace restored or migrated
            // values.
            CommonInit();
        } 

        #endregion Methods 
        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // Summary is on by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary, true);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary);


            // Graph is off by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph);
        } 
        #endregion Methods 
        #region Mapped Properties (2) 

        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 30, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowSummaryValue
        {
            get
            {
                // Built on first access by the base getter.
                return GetShowSummaryDisplayProperty();
            }
        }

        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 40, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowGraphValue
        {
            get
            {
                // Lazily built on first access by the base getter.
                return GetShowErrorGraphDisplayProperty();
            }
        }   

        #endregion Mapped Properties 
    } // PointsToPointsAlignmentReportItemOptionsViewModel

    /// <summary>
    /// Same options and defaults as the network and points-to-points alignment items.
    /// </summary>
    [Serializable]
    public class QuickAlignmentReportItemOptionsViewModel
        : ReportItemOptionsDetailsAndReportingFrameToyViewModel
    {
        #region Constructors (2) 

        public QuickAlignmentReportItemOptionsViewModel(ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            // Adds summary and graph after the base levels' keys.
            CommonInit();
        }

        /// <summary>
        /// Adds nothing to the serialized state.
        /// </summary>
        protected QuickAlignmentReportItemOptionsViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
        }

        #endregion Constructors 
        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // Display keys must be registered again here, or the value getters throw after load.
            CommonInit();
        }

        #endregion Methods 

        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // Summary is on by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary, true);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowSummary);


            // Graph is off by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowGraph);
        } 
#endregion Methods 
#region Mapped Properties (2) 

        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 30, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowSummaryValue
        {
            get
            {
                // Built on first access by the base getter.
                return GetShowSummaryDisplayProperty();
            }
        }

        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 40, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowGraphValue
        {
            get
            {
                // Lazily built on first access by the base getter.
                return GetShowErrorGraphDisplayProperty();
            }
        }   

#endregion Mapped Properties 
    } // QuickAlignmentReportItemOptionsViewModel

    /// <summary>
    /// Owns the serialized options dictionary and the display-property cache, and supplies the
    /// Get…DisplayProperty builders. Subclasses add keys and expose those builders as mapped
    /// properties.
    /// </summary>
    [Serializable]
    public abstract class ReportItemOptionsToyViewModel
        : ToyViewModel<GARSALIA.Data.Metrology.ReportItemOptionsToy>, IReportItemOptionsToyViewModel
    {
        #region Enumerations (1) 

        /// <summary>
        /// These integer values are the keys of the serialized options dictionary: ReportingFrame
        /// is 0, StartNewPage 1, ShowSummary 2, ShowGraph 3, ShowDetails 4 and
        /// ShowOutOfToleranceOnly 5. Reordering or inserting members would change what saved files
        /// mean.
        /// </summary>
        public enum Options : int
        {
            ReportingFrame
            , StartNewPage
            , ShowSummary
            , ShowGraph
            , ShowDetails
            , ShowOutOfToleranceOnly
        } 

        #endregion Enumerations 
        #region Fields (2) 

        /// <summary>
        /// Values are boxed objects. Every option added in this file is a bool, and GetBoolValue
        /// relies on that when it unboxes.
        /// </summary>
        private Dictionary<int, object> _optionsDictionary = new Dictionary<int, object>();
        /// <summary>
        /// Maps an option key to its built display property, or to null until the first getter
        /// builds it. The constructor that takes the serialization info starts it empty.
        /// </summary>
        protected Dictionary<int, DisplayProperties.DisplayProperty> _displayProperties = new Dictionary<int, DisplayProperties.DisplayProperty>();
        /// <summary>
        /// The same name is used to write the dictionary in GetObjectData and to read it back in
        /// the serialization constructor.
        /// </summary>
        private const string OptionsDictionarySerializationKey = "OptionsDictionary";

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Adds no options here. Each subclass constructor adds its defaults through its own
        /// CommonInit.
        /// </summary>
        protected ReportItemOptionsToyViewModel(GARSALIA.Data.Metrology.ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade, VisibilityState.Hidden)
        {
        }

        protected ReportItemOptionsToyViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
            // A file saved without the options dictionary falls back to an empty one, so the
            // CommonInit calls in RestoreContext can fill in defaults rather than hitting a null
            // dictionary.
            if (!info.GetValue(
                OptionsDictionarySerializationKey, 
                out _optionsDictionary))
            {
                _optionsDictionary = new Dictionary<int, object>();
            }
            // Display properties are never serialized. They are rebuilt lazily after load, and
            // their keys must be registered again by CommonInit before any getter indexes into
            // them.
            _displayProperties = new Dictionary<int, DisplayProperties.DisplayProperty>();            
        }

        #endregion Constructors 

        #region Methods (8) 

        // Public Methods (6) 

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The whole dictionary is written as one value, including options the current class
            // never shows.
            info.AddValue(OptionsDictionarySerializationKey, _optionsDictionary);
        }

        /// <summary>
        /// Adds or overwrites without checking the type. A value read through a BoolValue must be a
        /// bool, or its DataSource cast throws.
        /// </summary>
        public void SetReportOption(int key, object value)
        {
            _optionsDictionary[key] = value;
        }

        /// <summary>Whether the option is on (the report providers ask by option name).</summary>
        public bool GetReportOption(Options key) => GetReportOption((int)key) is true;

        /// <summary>
        /// Returns the stored object as-is. The Options overload treats anything other than a boxed
        /// true as off.
        /// </summary>
        public object GetReportOption(int key)
        {
            // Throws KeyNotFoundException for a key that was never added or defaulted.
            return _optionsDictionary[key];
        }

        /// <summary>
        /// For example, a comparison item restored with ShowSummary=false keeps false even though
        /// its CommonInit passes true.
        /// </summary>
        public void AddReportOptionIfNotExisting(int key, object defaultValue)
        {
            // An existing value, including one restored from a file, is never overwritten by the
            // default, so CommonInit can safely run again after deserialization.
            if (!_optionsDictionary.ContainsKey(key))
            {
                _optionsDictionary.Add(key, defaultValue);
            }
        }

        /// <summary>
        /// Unlike option values, display keys have to be registered again after every load, because
        /// the cache is not serialized.
        /// </summary>
        protected void AddDisplayPropKeyToDictionary(int keyInt)
        {
            if (!_displayProperties.ContainsKey(keyInt))
            {
                // The null placeholder marks the key as one this view model shows. The real
                // display property is created on first access.
                _displayProperties.Add(keyInt, null);
            }
        }

        // Private Methods (2) 

        private BoolValue GetBoolValue(Options option, Func<string> description)
        {
            // This indexer throws KeyNotFoundException unless AddDisplayPropKeyToDictionary has
            // already registered the key. A null entry means the key is registered but its
            // BoolValue has not been built yet.
            if (_displayProperties[(int)option] == null)
            {
                // DataSource unboxes the stored value as bool. The option must therefore have a
                // bool default from AddReportOptionIfNotExisting, or reading it throws.
                _displayProperties[(int)option] = new BoolValue(description
                                                              ,DisplayPropertyTooltip.None)
                {
                    DataSource = () => (bool)_optionsDictionary[(int)option],
                    CommandWhenChanged = value => new SetReportItemOptionCommand(this.Facade, value, (int)option, Toy)
                };
            }
            // Later calls return the cached BoolValue, so the label and command chosen by the
            // first caller stay fixed.
            return (BoolValue)_displayProperties[(int)option];
        }

        // Protected Methods (4) 

        protected BoolValue GetShowSummaryDisplayProperty()
        {
            // Label: Strings.Fit_Summary.
            return GetBoolValue(Options.ShowSummary, () => Strings.Fit_Summary);
        }

        protected BoolValue GetShowErrorGraphDisplayProperty()
        {
            // Label: Strings.Error_Graph.
            return GetBoolValue(Options.ShowGraph, () => Strings.Error_Graph);
        }

        protected BoolValue GetShowDetailsDisplayProperty()
        {
            // Label: Strings.Details.
            return GetBoolValue(Options.ShowDetails, () => Strings.Details);
        }

        protected BoolValue GetShowOutOfToleranceOnlyDisplayProperty()
        {
            // Label: Strings.Only_show_out_of_tolerance.
            return GetBoolValue(Options.ShowOutOfToleranceOnly, 
                () => Strings.Only_show_out_of_tolerance);
        }

        /// <summary>
        /// Builds the frame selector shown outside drawings and caches it under the ReportingFrame
        /// key. Only the reporting-frame level registers that key, so calling this from any other
        /// class throws.
        /// </summary>
        protected PromptToggleButtonValue GetReportingFrameDisplayProperty()
        {
            // A null entry means the key is registered but the selector has not been built yet.
            if (_displayProperties[(int)Options.ReportingFrame] == null)
            {
                // The prompting manager lambda yields null when Facade is null.
                var dispProp = new PromptToggleButtonValue(
                    () => Facade?.PromptingManager
                    , () => Strings.Reporting_Frame
                    , () => FrameLabel
                    , DisplayPropertyTooltip.None
                    , UI.BusinessLogic.DisplayProperties.HorizontalAlignment.Left
                        );
                // Each run of the workflow creates a new step over the report items Data returns
                // at that moment.
                dispProp.Workflow = () =>
                {
                    // Data is assigned below, but the lambda reads it only when the workflow runs,
                    // so the order of these assignments is fine.
                    var step = new UI.BusinessLogic.Prompting.SelectReportingFrameStep(
                        dispProp.Data().OfType<ReportItemToy>().ToList());
                    return new PromptWorkflow(Facade, step, () => Strings.SetReportingFrame);
                };
                // The workflow reads the report item through Data, so the step gets an empty list
                // when the parent is not a ReportItemToy.
                dispProp.Data = () => ParentReportItem.Yield<object>();

                // Visible only outside a drawing. DrawingReportingFrame uses the opposite check,
                // so exactly one frame selector is shown.
                dispProp.VisibilityCheck = () => Toy.FindDrawingAncestor() == null;

                // Cached so that later reads get the same selector.
                _displayProperties[(int)Options.ReportingFrame] = dispProp;
            }

            return (PromptToggleButtonValue)_displayProperties[(int)Options.ReportingFrame];
        }

        protected BoolValue GetStartNewPageDisplayProperty()
        {
            // Fails unless the page-break level has registered StartNewPage.
            var dispProp = GetBoolValue(Options.StartNewPage,() => Strings.Start_New_Page);
            // VisibilityCheck is set on the cached BoolValue each time this getter runs, so once
            // it is hidden inside a drawing it stays hidden.
            if (IsInDrawing)
            {
                dispProp.VisibilityCheck = () => false;
            }

            return dispProp;
        } 

        #endregion Methods 
        #region Mapped Properties (8) 

        /// <summary>
        /// The properties in this file tagged Group.BoolReportItemOptions belong to this container.
        /// Start new page, the frame selectors and out-of-tolerance-only use Group.None.
        /// </summary>
        [UI.BusinessLogic.Mapping.Container(Group.BoolReportItemOptions, Group.None, 1000, Order = 140)]
        public ContainerDetail BoolSectionContentsContainer { get; private set; } = new ContainerDetail { PreferedStyle = "GroupBoxExpander" };

        public override string IconResource
        {
            get
            {
                // A fixed resource key for every options view model.
                return "ReportIcon";
            }
        }

        public string ReportItemName
        {
            // Null when the toy, its parent or the resulting view model is missing, or when that
            // view model is not a ReportItemToyViewModel.
            get { return (Facade.ViewModelForToy(Toy?.GetParent()?.GetToy()) as ReportItemToyViewModel)?.ReportedItemName; }
        }

        protected bool IsInDrawing
        {
            // True when the options toy's grandparent is a DrawingTable, meaning the item sits
            // inside a drawing.
            get { return Toy.GetParent()?.GetParent() is DrawingTable; }
        }

        /// <summary>
        /// Always false for these view models.
        /// </summary>
        protected override bool RefreshFieldsOnly
        {
            get
            {
                return false;
            }
        }

        private string FrameLabel
        {
            get
            {
                // Null when the parent is not a ReportItemToy, and also when that item has no
                // frame of reference.
                var frame = ParentReportItem?.GetFrameOfReference();
                // A null frame is labelled Active rather than left blank.
                return frame == null
                    ? Strings.Active
                    : frame.Name;
            }
        }

        /// <summary>
        /// Null when the options toy's parent is not a ReportItemToy.
        /// </summary>
        public ReportItemToy ParentReportItem
        {
            get { return Toy.GetParent() as ReportItemToy; }
        }

        /// <summary>
        /// Hide=true is the only change. The getter returns the base value.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.None, true, 1000, Hide=true)]
        public override UI.Interfaces.Data.ITextValue Name
        {
            get
            {
                return base.Name;
            }
        } 

        #endregion Mapped Properties 
    }

    /// <summary>
    /// Adds ShowDetails and ShowOutOfToleranceOnly, both off by default. Also carries over the
    /// separate ShowDetails value from older files.
    /// </summary>
    [Serializable]
    public class ReportItemOptionsDetailsAndReportingFrameToyViewModel
        : ReportItemOptionsPageBreakAndReportingFrameToyViewModel
    {
        #region Constructors (2) 

        public ReportItemOptionsDetailsAndReportingFrameToyViewModel(GARSALIA.Data.Metrology.ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            // Runs after the page-break and frame levels have added their keys.
            CommonInit();
        }

        protected ReportItemOptionsDetailsAndReportingFrameToyViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
            // Older files stored ShowDetails as a separate value. It is held here until
            // RestoreContext can write it into the options dictionary.
            info.GetValue("ShowDetails", out _oldFileShowDetailsOption);
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            // The base chain first adds StartNewPage and applies its own old-file value.
            base.RestoreContext(toy, facade);
            CommonInit();
            // This must run after CommonInit so the migrated value takes priority over the false
            // default.
            if (_oldFileShowDetailsOption.HasValue)
            {
                // The bool? is boxed as a plain bool when it has a value, so the BoolValue
                // unboxing still works.
                SetReportOption((int)Options.ShowDetails, _oldFileShowDetailsOption);
                // Cleared so that only the dictionary holds the details value from now on.
                _oldFileShowDetailsOption = null;
            }
        } 

        #endregion Methods 
        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // ShowDetails is off by default.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowDetails, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowDetails);

            // Out-of-tolerance-only is off by default, which matches details being off.
            AddReportOptionIfNotExisting(
                (int)ReportItemOptionsToyViewModel.Options.ShowOutOfToleranceOnly, false);
            AddDisplayPropKeyToDictionary(
                (int)ReportItemOptionsToyViewModel.Options.ShowOutOfToleranceOnly);
        } 
        #endregion Methods 
        #region Mapped Properties (2) 

        /// <summary>
        /// The first entry (10) in the bool options group.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.BoolReportItemOptions, true
        , 10, "ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowDetailsValue
        {
            get
            {
                return GetShowDetailsDisplayProperty();
            }
        }

        [UI.BusinessLogic.Mapping.Property(Group.None, true, 20,"ReportItemOptionBoolTemplate"        )]
        public BoolValue ShowOutOfToleranceOnlyValue
        {
            get 
            { 
                // EnabledCheck is reset on each read, always to the same check against
                // ShowDetailsValue.
                var dispProp = GetShowOutOfToleranceOnlyDisplayProperty();
                // Out-of-tolerance-only filtering is enabled only while details are switched on.
                // The comparison with true also treats a null display value as disabled.
                dispProp.EnabledCheck = () => ShowDetailsValue.DisplayValue == true;
                return dispProp;
            }
        } 

        #endregion Mapped Properties 
        #region Fields (1) 

        /// <summary>
        /// Read from the older "ShowDetails" key and cleared once RestoreContext applies it.
        /// </summary>
        private bool? _oldFileShowDetailsOption;

        #endregion Fields 
    }

    /// <summary>
    /// The base of all concrete options classes here. It adds only the StartNewPage option.
    /// </summary>
    [Serializable]
    public class ReportItemOptionsPageBreakToyViewModel 
        : ReportItemOptionsToyViewModel
    {
        #region Constructors (2) 

        public ReportItemOptionsPageBreakToyViewModel(GARSALIA.Data.Metrology.ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            // The first CommonInit in the chain, so StartNewPage exists before any subclass runs.
            CommonInit();
        }

        /// <summary>
        /// Adds nothing to the serialized state. The base constructor reads the dictionary.
        /// </summary>
        protected ReportItemOptionsPageBreakToyViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // Registers the StartNewPage display key again, because the display cache is empty
            // after load.
            CommonInit();
        } 

        #endregion Methods 
        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // A new page is off by default. Subclasses build on this through their own CommonInit
            // after this one runs.
            AddReportOptionIfNotExisting((int)Options.StartNewPage, false);
            // Gives StartNewPageValue a null placeholder to build into.
            AddDisplayPropKeyToDictionary((int)Options.StartNewPage);
        } 
        #endregion Methods 
        #region Mapped Properties (1) 

        [UI.BusinessLogic.Mapping.Property(Group.None, true, 0,"ReportItemOptionBoolTemplate"        )]
        public BoolValue StartNewPageValue
        {
            // The getter hides the option when the item sits inside a drawing.
            get { return GetStartNewPageDisplayProperty(); }
        } 

        #endregion Mapped Properties 
    }

    /// <summary>
    /// Adds two frame selectors: a prompt toggle shown outside drawings and a button shown inside
    /// them. Also carries over the StartNewPage value from older files.
    /// </summary>
    [Serializable]
    public class ReportItemOptionsPageBreakAndReportingFrameToyViewModel 
        : ReportItemOptionsPageBreakToyViewModel
    {
        #region Constructors (2) 

        public ReportItemOptionsPageBreakAndReportingFrameToyViewModel(GARSALIA.Data.Metrology.ReportItemOptionsToy toy, IFacade facade)
        : base(toy, facade)
        {
            // Registers only the frame display key. StartNewPage is already added by the base
            // constructor.
            CommonInit();
        }

        protected ReportItemOptionsPageBreakAndReportingFrameToyViewModel(
            SerializationInfo info, StreamingContext context)
                : base(info, context)
        {
            // Stays null when the old key is absent.
            info.GetValue("StartNewPage", out _oldFileStartNewPageSetting);
        }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public override void RestoreContext(GARSALIA.Data.Framework.Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // Must run before the migration so the frame key exists.
            CommonInit();
            // For example, an old file with StartNewPage=true ends up true, although the base
            // CommonInit had already added false.
            if (_oldFileStartNewPageSetting.HasValue)
            {
                // Writes the unwrapped bool.
                SetReportOption((int)Options.StartNewPage, _oldFileStartNewPageSetting.Value);
                _oldFileStartNewPageSetting = null;
            }
        }

        #endregion Methods 

        #region Methods (1) 

        // Private Methods (1) 

        private void CommonInit()
        {
            // Only the display key is registered here. The reporting frame is read from the parent
            // report item, not stored in the options dictionary.
            AddDisplayPropKeyToDictionary((int)Options.ReportingFrame);
        } 
#endregion Methods 
#region Mapped Properties (2) 

        /// <summary>
        /// Shares 10 with DrawingReportingFrame. Their visibility checks are opposites, so only one
        /// of the two shows.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.None, true, 10,"ReportItemOptionToggleTemplate"        )]
        public PromptToggleButtonValue ReportingFrame
        {
            get { return GetReportingFrameDisplayProperty(); }
        }

        /// <summary>
        /// The in-drawing frame selector. Its text is the report item's frame name, or the working
        /// frame's name when the item has none.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.None, true, 10,"ReportItemOptionButtonTemplate"        )]
        public ButtonValue DrawingReportingFrame
        {
            get
            {
                // Built once and cached. It is not registered in the display dictionary.
                if (_drawingReportingFrame == null)
                {
                    _drawingReportingFrame = new UI.BusinessLogic.DisplayProperties.ButtonValue(
                        () => Strings.Select_Frame
                        , () => ParentReportItem.GetFrameOfReference()?.Name ?? Facade.Building.Converter.WorkingFrameToy.Name
                        , DisplayPropertyTooltip.None
                        , HorizontalAlignment.Left
                        )
                    {
                        Data = () => ParentReportItem.Yield<object>()
                        ,
                        OnUserClicked = () => 
                        {
                            // Built on each click from the report items Data returns at that
                            // moment.
                            var vm = new DrawingFrameSelectViewModel(
                                Facade
                                , _drawingReportingFrame.Data().OfType<ReportItemToy>());

                            // Lets this happen without blocking the rest of the session.
                            vm.ShowAndForget();
                            // Returns null, like the Edit button's click handler.
                            return null;
                        },
                        VisibilityCheck = () => Toy.FindDrawingAncestor() != null
                    };
                }
                
                return _drawingReportingFrame;
            }
        } 

        #endregion Mapped Properties 
        #region Fields (2) 

        /// <summary>
        /// Null unless the older "StartNewPage" key was in the file.
        /// </summary>
        private bool? _oldFileStartNewPageSetting;
        /// <summary>
        /// Created on the first read of DrawingReportingFrame.
        /// </summary>
        private ButtonValue _drawingReportingFrame; 

        #endregion Fields 
    }
    
} // UI.BusinessLogic.ViewModels.Toys.ReportOptions
