/*
 * Contract for showing one robot debug state or a list of them, optionally with a confirmation
 * message.
 */
using LanreFen.FennoVan.Core.Data.Motion;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Debugging
{
    public interface IRobotDebugger
    {
        void DebugPosition(List<RobotDebugState> states, bool confirmationMessage = false);
        void DebugPosition(RobotDebugState state, bool confirmationMessage = false);
    }
}
