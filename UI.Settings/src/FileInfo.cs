/*
 * Serializable record describing one file: its name, path, description, type, timestamps and an
 * untyped parse-rules object. The path constructor stores the path and sets Name to its last
 * segment, so "data/part.csv" gives "part.csv".
 */
using System;
using UI.Settings.Base;

namespace UI.Settings
{
    [Serializable]
    public class FileInfo : SettingsViewModelBase
    {
        public FileInfo()
        {

        }
        public FileInfo(string filePath)
            : base()
        {
            Path = filePath;
            Name = System.IO.Path.GetFileName(filePath);
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Description { get; set; }
        public FileTypes FileType { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModified { get; set; }
        public object FileParseRules { get; set; }
    }
}
