using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Dialogs
{
    /// <summary>
    ///     This <see cref="Command" /> will be used to result in a <see cref="System.Windows.MessageBoxResult" /> which can be
    ///     used in a <see cref="Statements.IfCommand" /> to decide what to do next
    /// </summary>
    [Serializable]
    public class DialogCommand : Command
    {
        /// <summary>
        ///     The text to show on this <see cref="DialogCommand" />
        /// </summary>
        public string Text { get; set; }
    }
}
