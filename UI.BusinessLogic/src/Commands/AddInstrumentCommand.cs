/*
 * Creates a new instrument, places it in the scene, names it and adds it to the building as an
 * undoable command. If a model id is given, the add-in info for that model supplies the plug-in
 * id, the uncertainty profile and the translated display name. Otherwise an empty instrument is
 * created and the name passed to the constructor is used. Do picks a free position and makes the
 * name unique against all instruments already in the tree. It then adds the toy, records it for
 * undo and waits for its view model. Next it files the toy under the instruments group node
 * through a nested command, and finally publishes InstrumentAddedEvent.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public sealed class AddInstrumentCommand : CommandWithToyResult<Instrument>
    {
        /// <summary>
        /// Stays null when ModelId is blank, so the display name then falls back to the
        /// constructor's name argument.
        /// </summary>
        private IInstrumentAddInInfo instHelper;


        public override string Description { get; set; } = Strings.Add_Instrument;

        public AddInstrumentCommand(IFacade facade, string modelId, string name = null) : base(facade)
        {
            _name = name;
            ModelId = modelId;
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AddInstrumentCommand");

        public string ModelId { get; set; }

        public override async Task Do()
        {
            if (!string.IsNullOrWhiteSpace(ModelId))
            {
                instHelper = InstrumentManager.FindAddinInfo(ModelId);
                string instToyName = instHelper.ModelId;
                Instrument inst = new Instrument
                {
                    InterfacePlugInID = instToyName,
                    UncertaintyProfile = NetworkAlignmentUncertaintyProfile.ParseFromString(instHelper.UncertaintyProfile),
                };
                if (inst.UncertaintyProfile != null)
                {
                    logger.Info($"Inst Uncert: {inst.UncertaintyProfile}");
                }

                _addedInst = inst;
            }
            else
            {
                // With no model id the instrument gets no plug-in id and no uncertainty profile.
                _addedInst = new Instrument { };
            }


            // Candidates step 18 along X from (-24,24,0), and after each hit the whole list is
            // scanned again. Example: with instruments at (-24,24,0) and (-6,24,0), the first pass
            // moves to (-6,24,0) and the second to (12,24,0), which is then free.
            NVector position = new NVector(-24, 24, 0);
            var insts = Building.Root.GetSpecificDescendentToys<Instrument>();

            while (true)
            {
                bool collides = false;
                foreach (var instInTree in insts)
                {
                    // A match is any existing translation within a tolerance of 1 of the
                    // candidate.
                    if (position.IsEqualWithinTolerance(instInTree.InstTrans.GetTranslation(), 1))
                    {
                        position += new NVector(18, 0, 0);
                        collides = true;
                        break;
                    }
                }

                if (!collides)
                {
                    break;
                }
            }

            _addedInst.InstTrans.SetTranslation(position);


            // The translated add-in name wins when add-in info was found; otherwise the caller's
            // name is used.
            string toyName = instHelper?.Name.Translate() ?? _name;
            toyName = GetUniqueNameForInstrument(toyName);

            var addedThing = Building.AddInstrument(Building.Root, toyName, _addedInst);

            // The toy is registered for undo before the nested grouping command runs, so both
            // belong to this command's run.
            AddToUndo(addedThing);

            Facade.WaitForToyToBeWrapped(addedThing.GetToy());

            // This only runs after the toy has a view model wrapper, which the previous call waits
            // for.
            GetOrAddNamedGroupCommand cmd = new GetOrAddNamedGroupCommand(Facade, Facade.Building.Root, GroupNodeName.InstrumentsNode, addedThing, true);
            await DoNestedCommand(cmd);          

            RequestDirtSweep();
            GarsaliaLightVmBase.Aggregator.GetEvent<InstrumentAddedEvent>().Publish(_addedInst);
        }


        private readonly string _name;
        private Instrument _addedInst;

        /// <summary>
        /// A taken name first gets " - 1" appended, then IncrementName is applied until no
        /// instrument has that name. Example: if "Tracker" exists but "Tracker - 1" does not, the
        /// result is "Tracker - 1".
        /// </summary>
        private string GetUniqueNameForInstrument(string proposedName)
        {
            List<string> list = Building.Root.GetSpecificDescendentToys<Instrument>()
                .Select(p => p.Name).ToList();
            if (IsStringInList(list, proposedName))
            {
                proposedName += " - 1";
            }

            while (IsStringInList(list, proposedName))
            {
                proposedName = proposedName.IncrementName(1);
            }
            return proposedName;
        }

        /// <summary>
        /// Comparison is ordinal and ignores case, so "tracker" and "Tracker" count as the same
        /// name.
        /// </summary>
        private bool IsStringInList(List<string> list, string match)
        {
            foreach (string s in list)
            {
                if (string.Compare(s, match, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
