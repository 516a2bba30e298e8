/*
 * Exposes one output-mode choice for a group of comparison toys as a lazily built selectable
 * value. The current selection is derived from every toy's settings through Define. A user change
 * becomes a command that sets the desired output mode on all toys in the group. Two static members
 * sit beside this: a threshold constant for callers, and a helper that publishes a warning toast
 * through the shared aggregator.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class ComparisonSettingsBindable : RefreshableVmBase
    {
        public List<ComparisonToy> Toys { get; }

        /// <summary>
        /// Rebuilt on every access, so the current selection reflects the toys' present settings
        /// rather than a cached snapshot.
        /// </summary>
        private List<ComparisonSettings> Settings => this.Toys.Select(t => t.Settings).ToList();
        private SelectableValue<ComparisonSettings.OutputMode> _outputMode;
        protected readonly IFacade _facade;

        public ComparisonSettingsBindable(IFacade facade, IEnumerable<ComparisonToy> toys)
        {
            _facade = facade;
            // Copied into a list so the incoming enumerable is evaluated once and every command
            // receives the same toys.
            this.Toys = toys.ToList();
        }

        public static int VectorSlowdownThreshold
        {
            get { return 1500; }
        }

        public static void PublishMaxCountLimitedToast()
        {
            var toast = new ExclamationShowToastPayload(Strings.MaxCountLimited)
            {
                ToastTitle = Strings.ComparisonMaxPointCountLimitedTitle,
                ToastDuration = TimeSpan.FromSeconds(8)
            };
            // Published through the static aggregator, so the toast can be raised without any
            // bindable instance.
            GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toast);
        }

        /// <summary>
        /// Built once on first read. The selection is the enum member equal to the value Define
        /// derives from all toys' DesiredOutput, and FirstOrDefault gives the enum's default when
        /// no member matches.
        /// </summary>
        [Property(Group.None, true, 10, "SelectableValueLabelLeft")]
        public SelectableValue<ComparisonSettings.OutputMode> OutputMode => this._outputMode ?? (this._outputMode = new SelectableValue<ComparisonSettings.OutputMode>(false,
                                                          () => OutputModes,
                                                          () => OutputModes.FirstOrDefault(mode => mode == Settings.Define(s => s.DesiredOutput)),
                                                          () => Strings.Output, DisplayPropertyTooltip.None,
                                                          namer: mode => EnumHelper.GetLocalizationKey(mode).Translate())
        {
            OnUserChanged = () =>
            {
                // Reads the selection at the moment of the change, through the field this
                // initializer has already assigned.
                return GetSetOutputCommand(_facade, Toys, _outputMode.CurrentSelection);
            }
        });

        public static ICommandBase GetSetOutputCommand(IFacade facade, List<ComparisonToy> toys, ComparisonSettings.OutputMode selectedMode)
        {
            return new SetComparisonDesiredOutputModeCommand(facade, toys, selectedMode);
        }

        /// <summary>
        /// Built once per type from every declared enum member, in the order Enum.GetValues returns
        /// them.
        /// </summary>
        private static List<ComparisonSettings.OutputMode> OutputModes { get; } = Enum.GetValues(typeof(ComparisonSettings.OutputMode)).Cast<ComparisonSettings.OutputMode>().ToList();
    }
}
