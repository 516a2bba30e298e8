/*
 * Network alignment behavior that always carries NetworkAlignmentSettings: the constructor creates
 * them, and after deserialization any settings of another type are passed into a new
 * NetworkAlignmentSettings.
 */
using GARSALIA.Core;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    [System.Serializable]
    public class AlignmentNetworkBehavior : AlignmentBehavior
    {
        public override string DescriptiveName { get { return Strings.Network_Alignment; } }

        public AlignmentNetworkBehavior()
        {
            Settings = new NetworkAlignmentSettings();
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(StreamingContext ctx)
        {
            if (!(Settings is NetworkAlignmentSettings))
                Settings = new NetworkAlignmentSettings(Settings); // pass old up to new
        }
    }
}
