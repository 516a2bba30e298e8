/*
 * Loads projects with or without a prompt and imports files; only the prompting load lets filePath
 * default to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UI.Interfaces.Data {
    public interface IManageProjectFiles {
        Task PromptToLoadProject(string filePath = null, bool rebuild = false);
        Task ForceLoadProject(string filePath, bool rebuild = false);
        Task ImportFiles(IEnumerable<string> filePaths);
    }
}
