using System;

namespace FennoVan.Core.Data.Programs.InputOutput
{
    /// <summary>
    ///     Use this class to represent a read input command in the programming environment.
    /// </summary>
    [Serializable]
    public class ReadInputCommand : InputOutputCommand
    {
    }
}
