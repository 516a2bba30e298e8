/*
 * Checks that a model command created with no calibration converts to a data command whose
 * calibration stays null and whose Id equals the model command's Id.
 */
using FennoVan.Backend.Model.Programs.Calibration;
using FennoVan.Communication.Channel;
using Xunit;
using Data = FennoVan.Core.Data;

namespace FennoVan.Tests
{
    public class ActivateCalibrationCommandTests
    {
        [Fact]
        public void CommandWithoutCalibrationIsConverted()
        {
            var host = new ModelHost(new Bus().GetPublisher());
            var command = host.Create<ActivateCalibrationCommand>();

            var data = host.ToData<Data.Programs.Calibration.ActivateCalibrationCommand>(command);

            Assert.Null(data.Calibration);
            Assert.Equal(command.Id, data.Id);
        }
    }
}
