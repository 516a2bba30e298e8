/*
 * Turns one curve of a cross-section cut into a construction feature extracted from the cut's
 * cloud, with the curve's physical toy as its nominal. It checks the curve, forces a dirt sweep,
 * and finds the cloud folder and the features node. If the node is absent, it creates the node and
 * registers it for undo. It then runs a nested create-construction command and a nested
 * set-nominal command. Afterwards the new feature is set to extract from the cloud, with settings
 * for circles, lines and slots. Any other behavior fails the command. A final dirt sweep runs on
 * success.
 */
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Constructions;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ExtractFeatureFromCrossSectionCommand : CommandWithCubbyResultsBase
    {
        public CrossSectionCutToy CutToy { get; set; }

        public int CurveIndex { get; set; }

        public ExtractFeatureFromCrossSectionCommand(IFacade facade, CrossSectionCutToy cutToy,int curveIndex) : base(facade)
        {
            CutToy = cutToy;
            CurveIndex = curveIndex;
        }

        public async override Task Do()
        {
            // Null means the curve cannot become a feature, so the command fails before anything
            // changes.
            var physToy = CutToy.GetPhysicalToyIfCurveIsValidForFeatureExtraction(CurveIndex);

            if (physToy == null)
            {
                throw new CommandFailureException(Strings.This_Feature_Is_Not_Supported);
            }

            await Facade.DemandDirtSweep();

            var cloudFolder = CutToy.GetCloudSlice()?.GetFirstHolderOfMe();
            if (cloudFolder == null)
            {
                throw new CommandFailureException(Strings.Command_Failure);
            }

            var featuresNodeCubby = CutToy.GetFeaturesNode();
            if (featuresNodeCubby == null)
            {
                featuresNodeCubby = CutToy.GetFeaturesNodeOrAdd();
                // Only a node created here is added to undo; an existing node is reused without
                // being registered.
                AddToUndo(featuresNodeCubby.GetFirstHolderOfMe());
            }
            var beh = MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(physToy);

            var createCmd = new CreateConstructionCommand(Facade,
                beh, false, featuresNodeCubby.GetFirstHolderOfMe(),
                cloudFolder.YieldList(), false, null, false, false);

            await DoNestedCommand(createCmd);
            physToy.WasExtractedFromCad = true;
            var setNominalCmd = new SetNominalCommand(Facade,
                createCmd.NewToy.Yield(), physToy);
            await DoNestedCommand(setNominalCmd);

            createCmd.NewToy.Behavior.DesiredConstructionMethod = ConstructionMethod.ExtractFromCloud;
            // Circles and slots switch to manual section-cut extraction; lines instead take the
            // cut's plane as their single input plane.
            switch (beh)
            {
                case CircleBehavior cb:
                {
                    var settings = cb.TypedSettings.TypedCloudExtractionSettings;
                    settings.Automatic = false;
                    settings.DesiredExtractionMethod =
                        GARSALIA.Fitting.Geometry.CircleExtraction.CircleExtractionMethod.SectionCut;
                    break;
                }
                case LineBehavior _:
                    createCmd.NewToy.SetSingleInputPlane(CutToy.PlaneToyObject);
                    break;
                case SlotBehavior sb:
                {
                    var settings = sb.TypedSettings.TypedCloudExtractionSettings;
                    settings.Automatic = false;
                    settings.DesiredExtractionMethod =
                        GARSALIA.Fitting.Geometry.SlotExtraction.SlotExtractionMethod.SectionCut;
                    break;
                }
                default:
                    // Reached after both nested commands have run, so the construction and its
                    // nominal already exist when this failure is thrown.
                    throw new CommandFailureException(Strings.Extract_CrossSection_Features);
            }

            await Facade.DemandDirtSweep();
        }

        public override string Description
        {
            get => Strings.Extract_CrossSection_Features;
            set { }
        }
    }
}
