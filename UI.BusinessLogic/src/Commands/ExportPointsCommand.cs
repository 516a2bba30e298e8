/*
 * Writes the points of the selected toys to a CSV file, one point per line in display coordinates,
 * then opens an explorer window with the file selected. The user action is enabled only when every
 * selected toy implements IExportablePoints, and it runs one ExportPointsCommand with the chosen
 * path. The command reduces the toy list with a building helper, collects point toys and cloud
 * points from each remaining toy, and counts them for progress. It then streams them out with the
 * culture's list separator. It reports progress, can be cancelled between points, and its Undo
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ExportPointsUserAction : UserAction
    {
        public ExportPointsUserAction(IFacade facade) : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            var sfd = Injector.GetInstance<ISaveFileService>();
            sfd.DefaultExt = "csv";
            sfd.Filter = "CSV File (*.csv) | *.csv";
            // The suggested name is the localized word for points plus ".csv".
            sfd.FileName = Strings.Points + ".csv";
            if (sfd.ShowDialog() ?? false)
            {
                var command = new ExportPointsCommand(Facade, ContextToys, sfd.FileName);
                await command.Run();
                // if export is still there now, open the folder
                if (File.Exists(sfd.FileName))
                {
                    // The /select switch opens the containing folder with the file highlighted;
                    // the quotes keep a path with spaces as one argument.
                    System.Diagnostics.Process.Start("explorer.exe", "/select, \"" + sfd.FileName + "\"");
                }
            }
        }

        protected override bool OnCanExecute()
        {
            // An empty selection passes this loop, so the action is enabled and the command writes
            // no file.
            foreach (var toy in ContextToys)
            {
                if (!(toy is IExportablePoints))
                {
                    return false;
                }
            }

            return true;
        }

        public override string MenuTitle => Strings.Export_Points_To_Csv;
        public override string IconResource => "ExportFileIcon";
        public override int Priority => int.MaxValue - 30;
    }

    public class ExportPointsCommand : CommandBase
    {
        /// <summary>
        /// One updater per command, exposed through ProgressUpdater, which the export loops report
        /// to.
        /// </summary>
        private readonly ProgressUpdater _progressUpdater;
        public override System.Nullable<int> ProgressIndicatorDelay { get; } = 0;
        public override IUpdateProgress ProgressUpdater => _progressUpdater;
        public override string ProgressHeader => Strings.Exporting_Points;
        public override string ProgressMessage => string.Format(Strings.Preparing_to_Export);
        public override bool IsCancelable { get; } = true;

        public ExportPointsCommand(IFacade facade, IEnumerable<Toy> toys, string filePath) : base(facade)
        {
            Toys = toys;
            FilePath = filePath;
            _progressUpdater = new ProgressUpdater();
        }

        public IEnumerable<Toy> Toys { get; }
        protected override bool Undoable { get; }

        public string FilePath { get; }

        public async override Task Do()
        {
            // When nothing remains after this helper, no file is deleted or written.
            var topLevelToys = GARSALIA.Data.Framework.Building.RemoveChildToysWithAncestorInList(Toys.ToList());

            if (topLevelToys.Any())
            {
                if (File.Exists(FilePath))
                {
                    // Needed because the stream below uses FileMode.CreateNew, which throws if the
                    // file already exists.
                    File.Delete(FilePath);
                }

                var ptToyList = new List<List<PointToy>>();
                var cloudPointList = new List<List<NPoint>>();
                ulong totalNumberOfPoints = 0;
                foreach (var toy in topLevelToys)
                {
                    // A toy without the interface yields null and is skipped; each list in the
                    // returned pair may be null on its own.
                    var pointsForExport = (toy as IExportablePoints)?.GetPointsForExport();
                    if (pointsForExport.HasValue)
                    {
                        if (pointsForExport.Value.ptToyList != null)
                        {
                            ptToyList.Add(pointsForExport.Value.ptToyList);
                            // The total covers both kinds of points and is the denominator for
                            // progress reports.
                            totalNumberOfPoints += (ulong)
                                                   pointsForExport.Value.ptToyList.Count;
                        }

                        if (pointsForExport.Value.cloudPointList != null)
                        {
                            cloudPointList.Add(pointsForExport
                                .Value.cloudPointList);
                            totalNumberOfPoints += (ulong)
                                                   pointsForExport.Value.cloudPointList.Count;
                        }
                    }
                }

                // Names are written only when no cloud points were collected; once any are
                // present, every line uses the same three columns x, y, z.
                bool useAdditionalInfo = ptToyList.Any() && !cloudPointList.Any();

                // The numbers in the interpolated strings also use the current culture, so in a
                // culture such as German the separator is ";" and the decimal mark is a comma.
                string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                using (var fileStream = new FileStream(FilePath, FileMode.CreateNew))
                {
                    using (var writer = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        ulong progress = 0;
                        foreach (var ptList in ptToyList)
                        {
                            foreach (var ptToy in ptList)
                            {
                                progress++;

                                var displayCoord = Facade.Building.Converter.ToDisplay(ptToy.Point);

                                string line = null;
                                if (useAdditionalInfo)
                                {
                                    // A null name becomes an empty first column; other names go
                                    // through the CSV helper.
                                    var name = ptToy.Name == null ? "" : StringHelper.GetAsCSV(ptToy.Name);

                                    // G17 writes up to 17 significant digits, enough for a double
                                    // to round-trip.
                                    line = $"{name}{separator}{displayCoord.Value.x:G17}" +
                                        $"{separator}{displayCoord.Value.y:G17}{separator}{displayCoord.Value.z:G17}";
                                }
                                else
                                {
                                    line = $"{displayCoord.Value.x:G17}{separator}{displayCoord.Value.y:G17}" +
                                        $"{separator}{displayCoord.Value.z:G17}";
                                }

                                writer.WriteLine(line);

                                // The counter runs on through both loops. With 150 point toys,
                                // point toys report at 100, and the cloud loop reports at overall
                                // counts 5000, 10000 and so on.
                                if (progress % 100 == 0)
                                {
                                    ProgressUpdater.UpdateProgress(progress + 1, totalNumberOfPoints);
                                    StatusUpdater.Update(Strings.Exporting_Points,
                                        string.Format(Strings.Exported__0__points, progress));
                                }

                                // Checked after every line; on cancellation the using blocks still
                                // close the stream, so lines already written stay in the file.
                                CancelToken?.Token.ThrowIfCancellationRequested();
                            }
                        }

                        foreach (var points in cloudPointList)
                        {
                            foreach (var cloudPoint in points)
                            {
                                progress++;

                                // Cloud points become vectors first, then go through the same
                                // display conversion as point toys.
                                var displayCoord = Facade.Building.Converter.ToDisplay(cloudPoint.ToNVector());
                                string line = $"{displayCoord.Value.x:G17}{separator}{displayCoord.Value.y:G17}" +
                                    $"{separator}{displayCoord.Value.z:G17}";

                                writer.WriteLine(line);

                                if (progress % 5000 == 0)
                                {
                                    ProgressUpdater.UpdateProgress(progress + 1, totalNumberOfPoints);
                                    StatusUpdater.Update(Strings.Exporting_Points,
                                        string.Format(Strings.Exported__0__points, progress));
                                }

                                CancelToken?.Token.ThrowIfCancellationRequested();
                            }
                        }
                    }
                }
            }
        }

        public async override Task Undo()
        {
            // Nothing to reverse; the written file stays on disk.
            return;
        }

        public override string Description
        {
            get { return Strings.Export_Points_To_Csv; }
            set { }
        }

        public override string IconResource => "ExportFileIcon";
    }
}
