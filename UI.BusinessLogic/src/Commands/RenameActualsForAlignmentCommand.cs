/*
 * Renames the actual toys of a best-fit alignment after their paired nominals, working inside the
 * alignment's actual input bucket. Do walks the fit pairs three times. First it gathers the
 * siblings of each paired actual into _originalNames and drops any nominal from that map. Then it
 * runs RenameToysToGuids. Only after that does it give each actual a unique name built from its
 * nominal's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RenameActualsForAlignmentCommand : RenameActualsToMatchNominalsCommandBase
    {
        /// <summary>
        /// Null when no alignment was given, because the null-conditional skips
        /// GetActualInputBucket.
        /// </summary>
        protected override InputBucket Container => _bestFitAlignmentToy?.GetActualInputBucket();
        private readonly Alignment _bestFitAlignmentToy;
        public override string Description { get; set; } = Strings.RenameActualsToMatchNominals;

        public RenameActualsForAlignmentCommand(IFacade facade, Alignment bestFitAlignmentToy)
            : base(facade)
        {
            _bestFitAlignmentToy = bestFitAlignmentToy;
        }

        public override async Task Do()
        {
            var result = BeforeDo();

            // A false BeforeDo, or a null or empty pair list below, ends Do early without calling
            // AfterDo.
            if (!result)
            {
                return;
            }

            var bestFitPairs = ((AlignmentBestFit)_bestFitAlignmentToy.Behavior).FitPairs;

            if (bestFitPairs?.Any() != true)
            {
                return;
            }

            // Materialized once so that all three passes see the same pairs in the same order.
            var fitPairsList = bestFitPairs.ToList();

            foreach (var pair in fitPairsList)
            {
                var actualToy = pair.actualToy;
                if (pair.nominalToy != null && actualToy != null)
                {
                    PutAllSiblingsInDictionary(actualToy);
                }
            }

            // We don't want to rename any nominals
            foreach (var pair in fitPairsList)
            {
                if (pair.nominalToy != null && _originalNames.ContainsKey(pair.nominalToy))
                {
                    _originalNames.Remove(pair.nominalToy);
                }
            }

            RenameToysToGuids();

            foreach (var pair in fitPairsList)
            {
                var actualToy = pair.actualToy;
                var nominalToy = pair.nominalToy;
                if (nominalToy != null && actualToy != null)
                {
                    await FindUniqueNameAndChange(actualToy, nominalToy.Name);
                }
            }

            await AfterDo();
        }
    }
}
