/*
 * Contract with a ulong FileSchema, a bool-returning LoadNew, and two settable flags.
 */
namespace UI.Settings.Base
{
    public interface ISettingsSchema
    {
        ulong FileSchema { get; }
        bool LoadNew(ulong oldSchema);

        bool DiskIsOlder { get; set; }
        bool DiskIsNewer { get; set; }
    }
}
