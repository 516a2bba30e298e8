using System;
using FennoVan.Core.Data.Programs.Commands;

namespace FennoVan.Core.Data.Programs
{
    /// <summary>
    ///     This <see cref="Command" /> is the root of all commands in a program.
    /// </summary>
    [Serializable]
    public class Program : Command
    {
    }
}
