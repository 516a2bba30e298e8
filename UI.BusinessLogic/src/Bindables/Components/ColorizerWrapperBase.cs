/*
 * Serves as the base for view models that edit one limit stop (low or high) of a colorizer held by
 * a ColorizerBindable. The Limit passed in picks the stop type. Visibility and the "custom" flag
 * are read live from the colorizer. A lazily built selector lists the stop value data types that
 * subclasses offer and turns each user pick into a SetStopTypeAndStopValCommand. Subclasses supply
 * the option list and the limit value.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UnitOfLength = GARSALIA.Core.UnitOfLength;

namespace UI.BusinessLogic.Bindables.Components
{
    using UI.BusinessLogic.Commands;
    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.Helpers;
    using UI.BusinessLogic.ViewModels;
    using UI.Interfaces.Commands.Base;
    using UI.Localization;

    public abstract class ColorizerWrapperBase : RefreshableVmBase
    {
        protected readonly IFacade _facade;
        protected readonly ColorizerBindable _colorizerBindable;
        protected readonly MaxOrMinLimit Limit;
        protected Colorizer Colorizer => _colorizerBindable.Colorizer;

        public ColorizerWrapperBase(IFacade facade, ColorizerBindable colorizerBindable, MaxOrMinLimit limit)
        {
            _facade = facade;
            _colorizerBindable = colorizerBindable;
            Limit = limit;
        }

        protected virtual ColorizerStopType StopType
        {
            get
            {
                // MinLimit maps to LowLimit. Every other Limit value maps to HighLimit. Subclasses
                // may override this mapping.
                switch (Limit)
                {
                    case MaxOrMinLimit.MinLimit:
                        return ColorizerStopType.LowLimit;
                    default:
                        return ColorizerStopType.HighLimit;
                }
            }
        }

        protected string Label => StopType.GetLocalizationKey().Translate();

        /// <summary>
        /// Shown only while the colorizer actually has a stop of this type.
        /// </summary>
        public virtual bool IsVisible => Colorizer.GetStopFromStopType(StopType) != null;

        private bool UsingStopVal(StopValDataType stopValDataType)
        {
            // Asks the colorizer whether this stop currently uses the given data type. Options and
            // UsingCustom are both built on this.
            return Colorizer.DetermineIfStopTypeSelected(StopType, stopValDataType);
        }

        public abstract double? GetLimitValue { get; }
        public abstract LengthValue LimitValue { get; }

        private string GetTranlatedName(StopValDataType stopValDataType)
        {
            return stopValDataType.GetLocalizationKey().Translate();
        }

        protected abstract List<StopValDataType> OptionsSource { get; }

        private ICommandBase GetCommand(StopValDataType stopValDataType)
        {
            return new SetStopTypeAndStopValCommand(_facade, _colorizerBindable, StopType,
                stopValDataType);
        }

        /// <summary>
        /// Returns one toy per settings provider, in provider order.
        /// </summary>
        protected List<Toy> GetToys()
        {
            return _colorizerBindable.SettingsProviders.Select(spvm => spvm.GetToy()).ToList();
        }

        public bool UsingCustom => UsingStopVal(StopValDataType.Custom);

        private DisplayProperties.SelectableValue<StopValDataType> _options = null;

        [Refreshable]
        public DisplayProperties.SelectableValue<StopValDataType> Options
        {
            get
            {
                // Built once, on the first read where OptionsSource is non-null. Until then this
                // returns null and tries again on the next read. The lambdas read OptionsSource
                // afresh each time, so the cached selector still reflects later changes to the
                // source.
                if (_options == null && OptionsSource != null)
                {
                    _options = new SelectableValue<StopValDataType>(
                        true,
                        () => OptionsSource,
                        () =>
                        {
                            // The current selection is the first offered type that the colorizer
                            // reports as selected. For example, with options [Custom, X] and only
                            // X selected, the selection is X. If none is selected, it falls back
                            // to the first option.
                            var source = OptionsSource.Where(UsingStopVal).ToList();
                            if (!source.Any())
                            {
                                return OptionsSource.First();
                            }
                            return source.First();
                        },
                        () => Strings.Options,
                        namer: GetTranlatedName);
                    // Builds the command from whatever selection is current when the user changes
                    // it. The command applies that data type to this stop.
                    _options.OnUserChanged = () => GetCommand(_options.CurrentSelection);
                }

                return _options;
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // Both values are derived from colorizer state, so they are raised on every refresh.
            RaisePropertyChanged(() => IsVisible);
            RaisePropertyChanged(() => UsingCustom);
        }
    }
}
