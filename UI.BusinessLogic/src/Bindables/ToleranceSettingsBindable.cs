/*
 * Holds the tolerance colorization settings in a serializable form, with only the Colorizer
 * written out and read back through custom serialization. After deserialization the facade,
 * settings provider and view model getter are missing until Restore supplies them. Both the public
 * constructor and Restore call Init, which either creates the Colorizer or rebinds the
 * deserialized one to delegates that read the colorized view model's values and the current
 * tolerance. ProcessorRefresh updates the colorizer's stops and then requests graphics updates for
 * the affected toy view models.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
namespace UI.BusinessLogic.Bindables
{
    [Serializable]
    public class ToleranceSettingsBindable : RefreshableVmBase, IToleranceSettingsBindable, IRefreshable, ISerializable
    {
        [NonSerialized]
        private IFacade _facade;
        /// <summary>
        /// Not written by GetObjectData, so after deserialization it is rebuilt lazily on first
        /// read.
        /// </summary>
        private IColorizerBindable _colorizerBindable;
        [NonSerialized]
        private IProvideColorizationSettingsViewModel _settingsProvider;
        [NonSerialized]
        private Func<IColorizedToyVm> _getColorizedToyVm;
        /// <summary>
        /// Key shared by GetObjectData and the deserialization constructor; both must use the same
        /// string.
        /// </summary>
        private const string ColorizerKey = "Colorizer";
        private GARSALIA.Core.Colorizer _colorizer;

        public ToleranceSettingsBindable(
          IFacade facade,
          IProvideColorizationSettingsViewModel settingsProvider,
          Func<IColorizedToyVm> getColorizedToyVm)
        {
            this._getColorizedToyVm = getColorizedToyVm;
            this._settingsProvider = settingsProvider;
            this._facade = facade;
            this.Init();
        }

        protected ToleranceSettingsBindable(
          SerializationInfo info,
          StreamingContext context)
        {
            // Only the colorizer is restored; every other field stays null until Restore is
            // called.
            info.GetValue<GARSALIA.Core.Colorizer>(ColorizerKey, out this._colorizer);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ColorizerKey, this.Colorizer);
        }

        /// <summary>
        /// Must run on a deserialized instance before use, or Tolerance and ColorizedOutputToyVm
        /// would read a null provider or getter.
        /// </summary>
        public void Restore(
          IFacade facade,
          IProvideColorizationSettingsViewModel settingsProvider,
          Func<IColorizedToyVm> getColorizedToyVm)
        {
            this._facade = facade;
            this._settingsProvider = settingsProvider;
            this._getColorizedToyVm = getColorizedToyVm;
            this.Init();
        }

        public IProvideColorizationSettingsViewModel SettingsProvider
        {
            get
            {
                return this._settingsProvider;
            }
        }

        public IColorizedToyVm ColorizedOutputToyVm
        {
            get
            {
                return this._getColorizedToyVm();
            }
        }

        [Refreshable]
        public ToleranceDouble Tolerance
        {
            get
            {
                return this._settingsProvider.GetToleranceDouble;
            }
        }

        public GARSALIA.Core.Colorizer Colorizer
        {
            get
            {
                return this._colorizer;
            }
        }

        [Mapping.Property(Mapping.Group.None, true, Mapping.MappingConstants.DefaultPriority, null, Mapping.CompositeGroup.None, false, PreferedTemplate = "ColorizerTemplate", Order = 10)]
        public IColorizerBindable ColorizerBindable
        {
            get
            {
                // Passes a getter for Colorizer rather than the instance, with the single settings
                // provider wrapped in a list.
                return _colorizerBindable ?? (_colorizerBindable = new ColorizerBindable(this._facade, new List<IProvideColorizationSettingsViewModel>()
        {
          this._settingsProvider
        }, () => this.Colorizer));
            }
        }

        private void Init()
        {
            // An empty list stands in when there is no view model or it returns no values, so the
            // colorizer always receives a list.
            if (this._colorizer == null)
                this._colorizer = new GARSALIA.Core.Colorizer(() => this.ColorizedOutputToyVm?.GetValuesForColor() ?? new List<double>(), () => this.Tolerance);
            else
                this._colorizer.SetData(() => this.ColorizedOutputToyVm?.GetValuesForColor() ?? new List<double>(), () => this.Tolerance);
        }

        public override void ProcessorRefresh()
        {
            // Stops are recalculated before the base refresh so refreshed values use the current
            // tolerance and data.
            this.Colorizer.UpdateStops();
            base.ProcessorRefresh();
            IColorizedToyVm colorizedToyVm = this.ColorizedOutputToyVm;
            if (colorizedToyVm != null)
            {
                List<IToyViewModel> colorViewModelsToUpdate = new List<IToyViewModel>()
        {
          (IToyViewModel) colorizedToyVm
        };
                // Only computable toys have dependents; each dependent and its unique descendant
                // toys are added so their colors redraw as well.
                if (colorizedToyVm.GetToy() is IComputable toy)
                {
                    foreach (Toy target in toy.GetComputedDependents().OfType<Toy>())
                    {
                        colorViewModelsToUpdate.Add(this._facade.ViewModelForToy(target));
                        colorViewModelsToUpdate.AddRange(target.GetUniqueDescendentToys().Select<Toy, IToyViewModel>(t => this._facade.ViewModelForToy(t)));
                    }
                }
                this._facade.RequestGraphicsUpdateForObjects(colorViewModelsToUpdate);
            }
            // Runs whether or not a colorized view model exists, refreshing every callout regional
            // value view model.
            this._facade.AllToyViewModelsOfType<CalloutRegionalValueToyViewModel>().ForEach<CalloutRegionalValueToyViewModel>(c => this._facade.RequestRefresh(c));
        }
    }
}
