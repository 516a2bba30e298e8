/*
 * Turns the last exception recorded on a command into a localized message for the user. A null
 * command, a missing exception or a cancellation returns null, meaning there is nothing to show.
 * Four known data-framework exceptions map to fixed strings, and a CommandFailureException passes
 * its own message through. Any other exception is logged and reported as a generic failure that
 * names the command's description.
 */
using System;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Localization;

namespace UI.BusinessLogic.Facade
{
    public static class MapCommandExceptionToUserMessage
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MapCommandExceptionToUserErrorMessage");
        public static string GetErrorMessage(ICommandBase cmd)
        {
            var exception = cmd?.LastException;
            if (exception == null)
            {
                return null;
            }

            switch (exception)
            {
                case CircularDependencyException _:
                    return Strings.Circular_Dependency_Error_;
                case DuplicateToySibling _:
                    return Strings.Duplicate_item_blocked_;
                case AncestorMovedToDescendent _:
                    return Strings.Invalid_Move_or_Copy_Operation_;
                case PrescribedChildMoved _:
                    return Strings.ComputedOutputsCannotBeMoved;
                case CommandFailureException cfe:
                    return cfe.Message;
                case OperationCanceledException _:
                    return null;
                default:
                    logger.Error("No proper interpretation for error in " + cmd.Description + ". exception: "+cmd.LastException.Message);
                    return Strings.Command_Failure + ": " + cmd.Description + ", (2177.3)";
            }
        }
    }
}
