/*
 * Enumerates five group node names, from alignments through report templates, as enum values.
 */
namespace UI.BusinessLogic.Commands
{
    public enum GroupNodeName
    {
        AlignmentsNode,
        InstrumentsNode,
        WatchWindowsNode,
        DrawingsNode,
        ReportTemplates
    }
}
