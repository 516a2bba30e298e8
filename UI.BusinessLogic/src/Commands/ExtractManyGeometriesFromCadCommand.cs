/*
 * Extracts circle and cylinder features from CAD models and makes a new construction for each one
 * within the size limits, with that feature as its nominal. Do collects features from every model,
 * filters them by diameter and length, and adds one node under the building root. For each feature
 * it runs nested create-construction and set-nominal commands, and it can link the construction's
 * input bucket to the single top-level cloud bundle. Cancellation is checked between models and
 * between features, and the new node and cloud links are registered for undo.
 */
namespace UI.BusinessLogic.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Base;
    using UI.Injection;
    using UI.Interfaces.Data;
    using UI.Interfaces.Graphics;
    using UI.Interfaces.Prompting;
    using UI.Settings;
    using UI.Settings.Base;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Fitting;
    using GARSALIA.Geometry;
    using GARSALIA.Logging;
    using UI.BusinessLogic.Base;

    public class ExtractManyGeometriesFromCadCommand : CommandWithCubbyResultsBase, IProgress<ProgressUpdate>
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ExtractManyGeometriesFromCadCommand");

        public override string Description { get; set; } = Localization.Strings.ExtractMultipleFeaturesFromCadText;

        /// <summary>
        /// Extraction can take some time, so the progress indicator is shown without delay
        /// </summary>
        public override int? ProgressIndicatorDelay { get; } = 0;

        public bool ExtractCylinders = false;
        /// <summary>
        /// The constructor does not set this field or SetDefaultTolerances, so unless they are
        /// changed after construction, the command looks for a cloud to link and applies default
        /// tolerances.
        /// </summary>
        public bool SetupForCloudExtraction = true;
        public bool SetDefaultTolerances = true;

        /// <summary>
        /// The diameter and length limits below are inclusive bounds, applied in the filter in Do.
        /// </summary>
        public bool ExtractCircles = true;
        public double CircleMinDia = .25;
        public double CircleMaxDia = 5;
        public double CylinderMinDia = .5;
        public double CylinderMaxDia = 2;
        public double CylinderMinLength = .25;
        public double CylinderMaxLength = 5;

        public ExtractManyGeometriesFromCadCommand(IFacade facade, IEnumerable<CADToy> cadToys,
            bool extractCircles, double circleMinDia, double circleMaxDia,
            bool extractCylinders, double cylinderMinDia, double cylinderMaxDia, double cylinderMinLength, double cylinderMaxLength)
            : base(facade)
        {
            // Copied to a list; a null sequence makes ToList throw here.
            CadToysToExtractFrom = cadToys.ToList();
            
            this.ExtractCircles = extractCircles;
            this.CircleMinDia = circleMinDia;
            this.CircleMaxDia = circleMaxDia;

            this.ExtractCylinders = extractCylinders;
            this.CylinderMinDia = cylinderMinDia;
            this.CylinderMaxDia = cylinderMaxDia;
            this.CylinderMinLength = cylinderMinLength;
            this.CylinderMaxLength = cylinderMaxLength;
        }

        public List<CADToy> CadToysToExtractFrom { get; set; }

        public override bool BlockDuringExecution => true;
        public override bool IsCancelable => true;

        /// <summary>
        /// Returns without a message when there are no CAD toys, no feature type is enabled or
        /// there is no building. It throws CommandFailureException when extraction leaves no
        /// feature within the limits.
        /// </summary>
        public override async Task Do()
        {
            if (CadToysToExtractFrom == null || CadToysToExtractFrom.Count == 0)
                return;

            var featuresToExtract = new List<Type>();
            if (ExtractCircles)
                featuresToExtract.Add(typeof(Circle));
            if (ExtractCylinders)
                featuresToExtract.Add(typeof(GARSALIA.Geometry.Cylinder));

            // nothing to do
            if (featuresToExtract.Any() == false)
                return;

            var building = this.Facade.Building;
            if (building == null)
                return;

            var parentNode = building.Root;

            // determine how we will set-up the cloud, but don't do it if we have more than one cloud bundle
            CloudBundle cloudForExtraction = null;
            if (SetupForCloudExtraction)
            {
                // With zero or several top-level cloud bundles, cloudForExtraction stays null and
                // no cubbies are added.
                var cloudBundles = building.GetCloudBundlesThatAreNotNestedUnderCloudBundles();
                if (cloudBundles.Count == 1)
                    cloudForExtraction = cloudBundles[0];
            }

            // extract features
            var extractedFeatures = new List<GeometryBase>();
            foreach (var cadToy in CadToysToExtractFrom)
            {
                // might be null if we found no features of interest
                var singleCadExtracted = cadToy.Model.ExtractFeatures(building.Converter.BuildingUnits, featuresToExtract, 0.01, 0.75, this);

                // Checked once per model, after its extraction. This command is passed as the
                // progress sink, and its Report ignores the updates.
                CancelToken.Token.ThrowIfCancellationRequested();

                if (singleCadExtracted != null)
                    extractedFeatures.AddRange(singleCadExtracted);
            }

            var dimFilteredFeatures = new List<GeometryBase>();
            foreach (var f in extractedFeatures)
            {
                if (f is Circle)
                {
                    var c = f as Circle;
                    // The limits are diameters, so they are halved for the radius test, and the
                    // bounds are inclusive. For example, with CircleMinDia 0.25 and CircleMaxDia
                    // 5, a radius of 0.1 is dropped, while radii of 0.125 and 2.5 are kept.
                    if (c.Radius < CircleMinDia / 2)
                        continue;
                    if (c.Radius > CircleMaxDia / 2)
                        continue;
                }
                else if (f is Cylinder)
                {
                    var cly = f as Cylinder;
                    // The same inclusive diameter rule applies, and the length must also lie
                    // between CylinderMinLength and CylinderMaxLength.
                    if (cly.Radius < CylinderMinDia / 2 || cly.Radius > CylinderMaxDia / 2 || cly.Length < CylinderMinLength || cly.Length > CylinderMaxLength)
                        continue;
                }

                // A feature that is neither a circle nor a cylinder skips both tests and is kept.
                dimFilteredFeatures.Add(f);
            }

            if (dimFilteredFeatures.Any() == false)
                throw new CommandFailureException(Localization.Strings.Extraction_failed_);

            // create node
            var nodeCub = building.AddNode(parentNode, Localization.Strings.Extracted_Features);
            // Registered so that undoing this command covers the node.
            AddToUndo(nodeCub);

            // create constructions inside of node
            var idx = 1;
            foreach (var f in dimFilteredFeatures)
            {
                var nomToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(f);
                var constBeh = MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(nomToy);
                // Tolerances are read from the application settings profile when the command runs.
                if (SetDefaultTolerances)
                {
                    constBeh.SetDefaultTolerances(UI.Settings.Base.OverwriteSettingsProfile<ApplicationSettings>.Instance.CriteriaToleranceLength, UI.Settings.Base.OverwriteSettingsProfile<ApplicationSettings>.Instance.CriteriaToleranceAngle,
                        UI.Settings.Base.OverwriteSettingsProfile<ApplicationSettings>.Instance.FeatureFitTolerance, UI.Settings.Base.OverwriteSettingsProfile<ApplicationSettings>.Instance.CloudFeatureExtractionTolerance);
                }

                // Each name gets a running suffix from idx, which starts at 1 and rises by one per
                // feature.
                var createConstTask = new CreateConstructionCommand(this.Facade, constBeh, true, nodeCub, 
                    null, false, $"{nomToy.DescriptiveName}{idx++}", true, true);
                await DoNestedCommand(createConstTask);
                var newConst = createConstTask.NewToy;

                // assign as nominal for the construction
                var setNominalTask = new SetNominalCommand(this.Facade, newConst.Yield(), nomToy);
                // The nested commands run in sequence because the construction must exist before
                // it can receive the nominal toy.
                await DoNestedCommand(setNominalTask);

                CancelToken.Token.ThrowIfCancellationRequested();

                // mark the nom toy as extracted
                nomToy.WasExtractedFromCad = true;

                // ?set the input bucket to point to the cloud to assist finding points
                if (cloudForExtraction != null)
                {
                    var bucket = newConst.GetInputBucket();
                    var clubby = new Cubby(cloudForExtraction, 0);
                    bucket.AddChild(clubby, true);
                    AddToUndo(clubby);
                }

                CancelToken.Token.ThrowIfCancellationRequested();
            }

            // One sweep is requested after all constructions have been added.
            RequestDirtSweep();
        }

        /// <summary>
        /// Empty: progress from ExtractFeatures is accepted but not shown.
        /// </summary>
        public void Report(ProgressUpdate value)
        {
        }
    }
}
