/*
 * Three unit tests on FennoVan modelling data. A rotational joint built from its data object
 * through ModelHost keeps its gear ratio and backlash. Two Fanuc configurations whose turn values
 * differ give different unique codes and are not equal. Removing the middle of three DH links also
 * removes that link's entry from the home position.
 */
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

            var joint = host.ToModel<RotationalJoint>(new Data.Modelling.Joints.RotationalJoint { GearRatio = 2.5, Backlash = 0.1 });

            Assert.Equal(2.5, joint.GearRatio);
            Assert.Equal(0.1, joint.Backlash);
        }

        [Fact]
        public void FanucConfigurationsWithOtherTurnsDiffer()
        {
            var a = new Data.Machines.Configurations.FanucConfiguration { TurnJt1 = 5, TurnJt4 = -5 };
            var b = new Data.Machines.Configurations.FanucConfiguration { TurnJt1 = -5, TurnJt4 = -4 };

            // The two configurations differ in both TurnJt1 and TurnJt4, and both the unique code
            // and Equals must tell them apart.
            Assert.NotEqual(a.GetUniqueCode(), b.GetUniqueCode());
            Assert.False(a.Equals(b));
        }

        [Fact]
        public void RemovingAMiddleJointDropsItsOwnHomeValue()
        {
            var table = new Data.Machines.DhTables.DhTable();
            var middle = new Data.Machines.DhTables.DhLink();
            table.AddJointRange(new System.Collections.Generic.List<Data.Machines.DhTables.DhLink> { new Data.Machines.DhTables.DhLink(), middle, new Data.Machines.DhTables.DhLink() });
            // The home position holds one value per link, in link order.
            table.HomePosition = new LanreFen.FennoVan.Core.Math.JointSet(new[] { 1d, 2d, 3d });

            table.RemoveJoint(middle);

            // Removing the link at index 1 drops its value 2, so {1, 2, 3} becomes {1, 3}.
            Assert.Equal(new[] { 1d, 3d }, table.HomePosition);
        }
    }
}
