/*
 * Applies the scale computed by each selected scale bar to that bar's instrument as one undoable
 * command. The user action casts the selected toys to ScaleBarToy and runs the command over them.
 * Do asks each bar for its target instrument and scale, and saves the instrument's current overall
 * scale before adding the new one. Undo restores the saved scales, and Redo clears the saved state
 * and runs Do again.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ApplyScaleBarUserAction : UserAction
    {
        public ApplyScaleBarUserAction(IFacade facade) : base(facade)
        {

        }

        public override string MenuTitle => Strings.Apply_Scale;

        protected override async Task OnExecute()
        {
            // Cast throws InvalidCastException if any selected toy is not a ScaleBarToy.
            var list = ContextToys.Cast<ScaleBarToy>().ToList();
            ApplyScaleBarCommand cmd = new ApplyScaleBarCommand(Facade, list);
            await cmd.Run();
        }
    }
    public class ApplyScaleBarCommand : CommandBase
    {
        /// <summary>
        /// Parallel to _instruments: entry i holds the scale instrument i had before this command
        /// changed it.
        /// </summary>
        private readonly List<double> _oldScales = new List<double>();
        private readonly List<Instrument> _instruments = new List<Instrument>();
        public override string Description { get; set; } = Strings.Apply_Computed_Scale_to_Instrument;


        public ApplyScaleBarCommand(IFacade facade, List<ScaleBarToy> scaleBars) : base(facade)
        {
            this.ScaleBars = scaleBars;
        }
        /// <summary>
        /// A run in which every bar failed to give a scale records nothing and so is not undoable.
        /// </summary>
        protected override bool Undoable
        {
            get => _instruments.Any();
        }
        
        public List<ScaleBarToy> ScaleBars { get; private set; }
        public override async Task Do()
        {
            Instrument inst = null;
            double scale = 0;
            foreach (var scaleBar in ScaleBars)
            {
                // Bars that cannot give an instrument and scale are logged and skipped, and
                // nothing is recorded for them.
                if (!scaleBar.GetScaleToApplyToInstrument(out inst, out scale))
                {
                    logger.Debug("Error getting scale.");
                    continue;
                }

                // The old scale is read before the new one is added, so Undo can put it back.
                _oldScales.Add(inst.GetOverallInstrumentScale());
                _instruments.Add(inst);
                
                Building.AddScaleToInstrument(inst,scale);
            }            
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Restoring in reverse undoes repeated changes to one instrument correctly. Example:
            // an instrument at 1.0 scaled by bar A and then bar B saves [1.0, x]; undo sets x and
            // then 1.0, ending at 1.0.
            for (int i=_instruments.Count-1;i>=0;i--)
            {
                Building.SetInstrumentScale(_instruments[i],_oldScales[i]);
            }
            RequestDirtSweep();
        }

        public override Task Redo()
        {
            // Clearing first keeps the saved scales from piling up across redo runs and keeps the
            // two lists aligned.
            _oldScales.Clear();
            _instruments.Clear();
            return Do();
        }
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ApplyScaleBarCommand");
    }
}
