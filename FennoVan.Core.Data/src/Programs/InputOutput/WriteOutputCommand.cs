using System;

namespace FennoVan.Core.Data.Programs.InputOutput
{
    /// <summary>
    ///     Use this class to represent a write output command in the programming environment.
    /// </summary>
    [Serializable]
    public class WriteOutputCommand : InputOutputCommand
    {
    }
}
