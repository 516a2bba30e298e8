using System;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Statements
{
    /// <summary>
    ///     This node represents the body of an <see cref="IfCommand" />
    /// </summary>
    [Serializable]
    public class IfElseBodyCommand : Command
    {
        /// <summary>
        ///     Defines if this Body is the Else part of the IfStatement. The first body in a IfStatement will always be the If part and will be false
        ///     for this property
        /// </summary>
        public bool IsElseBody { get; set; }
    }
}
