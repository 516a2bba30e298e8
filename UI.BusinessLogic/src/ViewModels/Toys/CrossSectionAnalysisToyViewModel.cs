/*
 * Wraps a CrossSectionAnalysis toy for the UI. It exposes grouped property containers, bindables
 * for vector graphics, tolerance settings and colorization that are created on first read, and
 * tolerance accessors backed by the toy's settings. Tolerance and vector settings are written in
 * GetObjectData and read back in the deserialization constructor. After loading, Restore rebinds
 * the tolerance bindable to the facade. A processor refresh first asks the facade to refresh each
 * regional callout whose data is one of this analysis's section cuts, and then runs the base
 * refresh.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class CrossSectionAnalysisToyViewModel : ToyViewModel<CrossSectionAnalysis>, IColorizedToyVm, IVectorGroupSettingsProvider
    {
        /// <summary>
        /// The key is the literal text "ToleranceSettingsBindable", and it must match between
        /// writing and reading.
        /// </summary>
        private const string ToleranceSettingsBindableKey = nameof(ToleranceSettingsBindable);
        /// <summary>
        /// Renaming this key would leave previously saved vector settings unread.
        /// </summary>
        private const string VectorSettingsBindableKey = "VectorSettings";

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        public CrossSectionAnalysisToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // If either field is still null after loading, its lazy getter creates a fresh default
            // on first access.
            info.GetValue(ToleranceSettingsBindableKey, out _toleranceSettingsBindable);
            info.GetValue(VectorSettingsBindableKey, out _vectorGroupSettings);
        }

        /// <inheritdoc />
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match the reads in the deserialization constructor.
            info.AddValue(ToleranceSettingsBindableKey, _toleranceSettingsBindable);
            info.AddValue(VectorSettingsBindableKey, _vectorGroupSettings);
            base.GetObjectData(info, context);
        }

        /// <inheritdoc />
        public override void Restore()
        {
            // The base restore runs first; after it, a deserialized tolerance bindable, if there
            // is one, is rebound with this view model as its owner.
            base.Restore();
            _toleranceSettingsBindable?.Restore(Facade, this, () => this);
        }

        /// <summary>
        /// ToyViewModel Constructor
        /// </summary>
        public CrossSectionAnalysisToyViewModel(CrossSectionAnalysis toy, IFacade facade) : base(toy, facade)
        {
        }

        /// <inheritdoc />
        public override string IconResource
        {
            // A resource key used to look up the tree icon.
            get => "CrossSectionIcon";
        }

        /// <summary>
        /// Area allocated for options around the Cross Section Cut.
        /// </summary>
        [Container(Group.CrossSections, Group.None, 2000)]
        public ContainerDetail CrossSectionGroups { get;  } = new ContainerDetail{ IsExpanded = true};

        /// <summary>
        /// Stays null until VectorGroupSettings is first read or a saved value is loaded.
        /// </summary>
        VectorGroupSettings _vectorGroupSettings;
        /// <summary>
        /// Vector graphic settings from VectorGroupToyViewModel.
        /// </summary>
        public IVectorGroupSettings VectorGroupSettings
        {
            // The default on first access is spike graphics at magnification 25.
            get => _vectorGroupSettings ?? (_vectorGroupSettings = new VectorGroupSettings()
            {
                GraphicType = VectorGraphicType.Spike,
                Magnification = 25d
            });
        }

        /// <summary>
        /// Area allocated for options around the Vector Group.
        /// </summary>
        [Container(Group.Vectors, Group.None, 3000)]
        public ContainerDetail VectorsGroup { get; } = new ContainerDetail { IsExpanded = true };

        private VectorGroupBindable _vectorGroupBindable;
        /// <summary>
        /// Bindable used to populate the vector group text box.
        /// </summary>
        [Refreshable]
        public IVectorGroupBindable VectorGroupBindable
        {
            // Created once per instance and not serialized, so it is rebuilt after loading.
            get => _vectorGroupBindable ?? ( _vectorGroupBindable = new VectorGroupBindable(Facade, this));
        }

        private CrossSectionAnalysisSettingsBindable _analysisSettings;
        /// <summary>
        /// Bindable handling the tolerance and alignment settings for a Cross Section.
        /// </summary>
        [Drillable]
        public CrossSectionAnalysisSettingsBindable AnalysisSettings
        {
            // The lambda reads GetToleranceDouble on each call, so it follows the toy's current
            // tolerance rather than a value captured at creation.
            get => _analysisSettings ?? (_analysisSettings = new CrossSectionAnalysisSettingsBindable(Toy, Facade, (val) => GetToleranceDouble.IsOutsideTolerance(val)));
        }

        /// <inheritdoc />
        public override void ProcessorRefresh()
        {
            // If the toy has no cuts, only the base refresh runs.
            var cutToys = Toy.GetSectionCutToys();
            if (cutToys != null)
            {
                foreach (var cut in cutToys)
                {
                    // The full callout list is scanned once per cut and matched on ==. For
                    // example, 3 cuts and 10 callouts give 30 comparisons.
                    foreach (var vm in Facade.AllToyViewModelsOfType<CrossSectionRegionalCalloutToyViewModel>().Where(c => c.Toy.GetData() == cut))
                    {
                        Facade.RequestRefresh(vm);
                    }
                }
            }
            // The base refresh runs after all callout refresh requests have been queued.
            base.ProcessorRefresh();
        }

        private ToleranceSettingsBindable _toleranceSettingsBindable;
        /// <summary>
        /// The Component Settings Display Bindable that serves the UI when Tolerance Settings are required.
        /// </summary>
        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable
        {
            // Built with Toy.GetFacade() rather than Facade, and given this view model both as its
            // owner and through the provider callback.
            get => _toleranceSettingsBindable ?? (_toleranceSettingsBindable = new ToleranceSettingsBindable(Toy.GetFacade(), this, () => this));
        }

        /// <inheritdoc />
        [Property(Group.None, PreferedTemplate = "ColorizerTemplate", Group = Group.Colorization)]
        public IColorizerBindable Colorizer
        {
            // Reading Colorizer creates the tolerance bindable if it does not exist yet.
            get => ToleranceSettingsBindable?.ColorizerBindable;
        }

        /// <summary>
        /// Area allocated for options around the Cross Section Cut Colorizer.
        /// </summary>
        [Container(Group.Colorization, Group.None, 4000)]
        public ContainerDetail ColorizerGroup { get; } = new ContainerDetail { IsExpanded = true };

        /// <inheritdoc />
        public ToleranceDouble GetToleranceDouble
        {
            get => Toy.Settings.Tolerance;
        }

        /// <inheritdoc />
        public void SetToleranceDouble(ToleranceDouble newTolerance)
        {
            // Updates the existing tolerance through its own Set method instead of assigning a new
            // object to the toy's settings.
            GetToleranceDouble.Set(newTolerance);
        }

        /// <summary>
        /// <see cref="IColorizedToyVm"/>
        /// </summary>
        public List<double> GetValuesForColor()
        {
            // With no toy or a null list, this returns an empty list, so callers need no null
            // check.
            return Toy?.GetValuesForColor() ?? new List<double>();
        }
    }
}
