using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;
using GARSALIA.Instruments.Interface;
using GARSALIA.Geometry;
using CommonServiceLocator;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels;
using UI.Localization;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Specifies living instrument state to transfer from an instrument to another instrument.
    /// </summary>
    public class JumpInstrumentInstruction
    {
        /// <summary>
        /// Instrument to lose its living instrument state.
        /// </summary>
        public Instrument InstrumentFrom { get; }

        /// <summary>
        /// InstrumentTo can be null and a new instrument can be added to the colony with the corresponding state based on InstrumentFrom.
        /// </summary>
        public Instrument InstrumentTo { get; }

        public JumpInstrumentInstruction(Instrument instrumentFrom, Instrument instrumentTo = null)
        {
            InstrumentFrom = instrumentFrom;
            InstrumentTo = instrumentTo;
        }

        /// <summary>
        /// Constructs normal jump instructions to jump each instrument into a destination new instrument.
        /// </summary>
        public static List<JumpInstrumentInstruction> GetJumpInstructionsToNewInstruments(List<Instrument> instruments)
        {
            // Returns one instruction per instrument, in the same order, each with a null
            // InstrumentTo; an empty list gives an empty result.
            var jumpInstructions = new List<JumpInstrumentInstruction>();
            foreach (var inst in instruments)
            {
                jumpInstructions.Add(new JumpInstrumentInstruction(inst));
            }

            return jumpInstructions;
        }
    }
}
