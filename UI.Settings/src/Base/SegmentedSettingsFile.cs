/*
 * Specializes SegmentedFile so that each GetDefaultSerializer call returns a new JsonSerializer
 * instance.
 */
using GARSALIA.Core;

namespace UI.Settings.Base
{
    public class SegmentedSettingsFile : SegmentedFile
    {
        protected override ISerializer GetDefaultSerializer()
        {
            return new JsonSerializer();
        }
    }
}
