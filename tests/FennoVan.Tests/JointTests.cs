using FennoVan.Backend.Model.Modelling.Joints;
using FennoVan.Communication.Channel;
using Xunit;
using Data = FennoVan.Core.Data;

namespace FennoVan.Tests
{
    public class JointTests
    {
        [Fact]
        public void GearRatioAndBacklashAreReadFromData()
        {
            var host = new ModelHost(new Bus().GetPublisher());

            // Gear ratio and backlash must arrive unchanged on the model joint.
            var joint = host.ToModel<RotationalJoint>(new Data.Modelling.Joints.RotationalJoint { GearRatio = 2.5, Backlash = 0.1 });

            Assert.Equal(2.5, joint.GearRatio);
            Assert.Equal(0.1, joint.Backlash);
        }

        [Fact]
        public void FanucConfigurationsWithOtherTurnsDiffer()
        {
            // TurnJt1 is 5 against -5, so the unique code must keep the sign for the two codes to
            // differ.
            var a = new Data.Machines.Configurations.FanucConfiguration { TurnJt1 = 5, TurnJt4 = -5 };
            var b = new Data.Machines.Configurations.FanucConfiguration { TurnJt1 = -5, TurnJt4 = -4 };

            Assert.NotEqual(a.GetUniqueCode(), b.GetUniqueCode());
            Assert.False(a.Equals(b));
        }
    }
}
