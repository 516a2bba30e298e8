/*
 * Abstract view model for play toys whose data is a single Instrument. It adds a properties-panel
 * toggle that picks that instrument through a prompting workflow. The toggle's label shows the
 * current instrument's name, or the pick text when none is set. Subclasses supply the label shown
 * on the selection step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public abstract class PlayToyWithSingleInstrumentViewModelBase<T> : PlayToyWithDataViewModel<T> where T : PlayToyWithData<Instrument>
    {
        protected PlayToyWithSingleInstrumentViewModelBase(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected PlayToyWithSingleInstrumentViewModelBase(T toy, IFacade facade) : base(toy, facade)
        {
        }

        PromptToggleButtonValue _pickInstrument;

        protected abstract string PickInstrumentStepLabel { get; }

        /// <summary>
        /// Built once and cached. Facade is accessed null-conditionally when the prompting manager
        /// is fetched.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickInstrument => _pickInstrument ??
                                                  (_pickInstrument =
                                                      new PromptToggleButtonValue(
                                                          () => Facade?.PromptingManager,
                                                          () => GARSALIA.Data.Metrology.Strings.Instrument,
                                                          () => Toy.GetData()?.Name ??
                                                                                     Localization.Strings.Pick)
                                                      {
                                                          Workflow = () =>
                                                          {
                                                              // The workflow lambda builds a fresh step list and
                                                              // holder each time it runs, so an earlier pick does
                                                              // not carry over.
                                                              List<IPromptStep> steps = new List<IPromptStep>();
                                                              // The same holder is passed to both steps, which is
                                                              // how the instrument chosen in the selection step
                                                              // reaches the step that replaces the toy's data.
                                                              var holder = new ToyHolder<Instrument>();
                                                              steps.Add(new SelectToyStep<Instrument>(holder, PickInstrumentStepLabel));
                                                              // Added after the selection step so the replacement
                                                              // follows the choice.
                                                              steps.Add(new ReplacePlayToyDataStep<T, Instrument>(Toy, holder));
                                                              return new PromptWorkflow(Facade, steps,
                                                                  () => Localization.Strings.Set_Instrument_for_Action);
                                                          }
                                                      });
    }
}
