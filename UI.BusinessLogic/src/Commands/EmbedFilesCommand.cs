/*
 * Lets the user pick files or folders in a multi-select dialog and embeds each resulting file into
 * the building. Files go under the toy of a chosen cubby, or under the root toy when none is set.
 * The user action only gathers paths and runs EmbedFilesCommand. The command expands each folder
 * into the files directly inside it and drops paths that are neither files nor folders. It adds
 * one cubby per file and registers all new cubbies for undo in one call. Any exception is logged
 * and rethrown as a command failure with a localized message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using UI.Injection.Services.Interfaces;
using System.Linq;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands
{
    public class EmbedFilesUserAction : UserAction
    {
        protected override async Task OnExecute()
        {
            var service = Injector.GetInstance<IOpenFileService>();
            service.Title = Strings.Embed_Files;
            service.Multiselect = true;
            service.RestoreDirectory = true;
            // Both null and false count as cancel; only an explicit true goes on to embed.
            bool? result = service.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var executor = new EmbedFilesCommand(Facade, service.FileNames.ToList(), Parent);
                await executor.Run();
            }
        }

        public override string MenuTitle => Strings.Embed_Files;

        /// <summary>
        /// Set by the caller before execution; null sends the files to the root toy.
        /// </summary>
        public Cubby Parent { get; set; }
    }

    public class EmbedFilesCommand : CommandWithCubbyResultsBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("EmbedFilesCommand");
        public override int? ProgressIndicatorDelay { get; } = 0;

        public EmbedFilesCommand(IFacade facade, List<string> filePaths, Cubby parent = null) : base(facade)
        {
            FilePaths = filePaths;
            Parent = parent;
        }

        public override async Task Do()
        {
            try
            {
                var filePaths = GetValidFilesToEmbed(FilePaths);
                var cubbiesAdded = new List<Cubby>();
                foreach (var filePath in filePaths)
                {
                    string fileName = Path.GetFileName(filePath);
                    // The cubby is named from the last path segment, e.g. "a\b.txt" gives "b.txt",
                    // while the full path is passed as the source.
                    Cubby cubby = Building.AddEmbeddedFile(Parent?.GetToy() ?? Building.Root.GetToy(), fileName, filePath);
                    cubbiesAdded.Add(cubby);
                }

                // Registration happens once, after the loop has added every file.
                AddToUndo(cubbiesAdded);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to embed files.", ex);
                throw new CommandFailureException(Strings.Unable_to_embed_files_);
            }
        }

        /// <summary>
        /// A folder contributes only the files directly inside it, because EnumerateFiles without
        /// options lists no subfolders, so the recursive call only re-checks files. Output keeps
        /// input order.
        /// </summary>
        public static IEnumerable<string> GetValidFilesToEmbed(IEnumerable<string> filePaths)
        {
            var validatedFiles = new List<string>();

            foreach (var path in filePaths)
            {
                if (File.Exists(path))
                {
                    validatedFiles.Add(path);
                }
                else if (Directory.Exists(path))
                {
                    validatedFiles.AddRange(GetValidFilesToEmbed(Directory.EnumerateFiles(path)));
                }
            }

            return validatedFiles;
        }

        public List<string> FilePaths { get; }
        public Cubby Parent { get; }

        public override string Description
        {
            get => Strings.Embed_Files;
            // The setter ignores assigned values, so the description is always the localized text.
            set { }
        }
    }
}
