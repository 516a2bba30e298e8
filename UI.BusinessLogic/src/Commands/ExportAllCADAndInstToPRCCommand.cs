/*
 * Exports CAD models as PRC files to an "Exported CAD Models" folder on the desktop. Do gathers
 * names and models in two parallel lists. It adds one entry per CAD toy view model, named after
 * it, then one per CAD piece in each instrument's graphics, named after the instrument plus an
 * index. It then exports each pair and logs success or failure with its position. Finally it
 * counts the failures and publishes a summary toast. Undo does nothing, so the written files stay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Logging;
using UI.Interfaces.Data;
using System.Linq;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ExportAllCADAndInstToPRCCommand : UI.BusinessLogic.Base.CommandBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ExportAllCADAndInstToPRCCommand));

        public ExportAllCADAndInstToPRCCommand(IFacade facade) : base(facade)
        {
        }

        public override async Task Do()
        {
            // names[i] belongs to models[i], because the two lists are only ever appended
            // together.
            List<string> names = new List<string>();
            List<CADModel> models = new List<CADModel>();
            int failures = 0;

            foreach (CadToyViewModel cadVm in Facade?.AllToyViewModelsOfType<CadToyViewModel>())
            {
                CADModel cad = cadVm.Toy.Model;

                names.Add(cadVm.Name.BuildingValue);
                models.Add(cad);
            }

            foreach (InstrumentToyViewModel instVm in Facade?.AllToyViewModelsOfType<InstrumentToyViewModel>())
            {
                this.GetInstrumentCADModels(instVm, out List<CADModel> cadModels);

                // An instrument's pieces get the suffixes -0, -1, -2 and so on, in the order its
                // graphics list them.
                var index = 0;
                foreach (CADModel cad in cadModels)
                {
                    names.Add(instVm.Name.BuildingValue + $"-{index}");
                    models.Add(cad);
                    index++;
                }
            }

            for (int i = 0; i < models.Count; ++i)
            {
                string modelName = names[i];
                CADModel cad = models[i];

                if (this.ExportCADAsPRC(modelName, cad))
                {
                    logger.Info("EXPORTED " + modelName + " (" + (i + 1).ToString() + " of " + models.Count.ToString() + "): " + Path.GetFileName(cad.FileName));
                }
                else
                {
                    logger.Info("FAILED " + modelName + " (" + (i + 1).ToString() + " of " + models.Count.ToString() + "): " + Path.GetFileName(cad.FileName));
                    ++failures;
                }
            }

            // Example: 5 models with 1 failed export give a toast reporting 5 processed and 1
            // failure.
            var toastPayload = new ShowToastPayload(Strings.Results_Summary,
                string.Format(Strings.Processed__0__models___1__failures, models.Count, failures));
            GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);
        }

        public override async Task Undo()
        {
        }

        public override string Description { get; set; }

        /// <summary>
        /// Gives an empty list when the view model or its toy is null; otherwise it keeps only the
        /// graphics pieces that are CAD models and skips all others.
        /// </summary>
        private void GetInstrumentCADModels(InstrumentToyViewModel vm, out List<CADModel> cadModels)
        {
            cadModels = new List<CADModel>();

            if (vm == null)
            {
                return;
            }
            var toy = vm.Toy;

            if (toy == null)
            {
                return;
            }

            foreach (object p in vm.Graphics.InstModelPieces)
            {
                if (p is CADModel cad)
                {
                    cadModels.Add(cad);
                }
            }
        }

        private bool ExportCADAsPRC(string modelName, CADModel cad)
        {
            string exportFileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Exported CAD Models");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(exportFileDir);

            string exportFilepath = null;

            // Tries suffixes until a free name turns up. For model name Wall and CAD file part.stp
            // it tries Wall-part.stp.prc, then Wall-part.stp.1.prc, then Wall-part.stp.2.prc, so
            // earlier exports are not overwritten.
            for (int j = 0; exportFilepath == null; ++j)
            {
                string suffix = "";

                if (j > 0)
                {
                    suffix = $".{j}";
                }

                string filepath = Path.Combine(exportFileDir, modelName + "-" + Path.GetFileName(cad.FileName)) + suffix + ".prc";

                if (!File.Exists(filepath))
                {
                    exportFilepath = filepath;
                }
            }

            if (File.Exists(exportFilepath))
            {
                File.Delete(exportFilepath);
            }

            // The export's result decides whether Do logs this model as exported or as failed.
            return cad.ExportToFile(exportFilepath, new CADModel.ExportToFileOptions());
        }
    }
}
