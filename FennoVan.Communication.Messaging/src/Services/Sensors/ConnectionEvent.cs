/*
 * A sensor event reporting two connection flags and an error text, which ToString formats
 * together.
 */
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
// used to report the connection state of the sensor
public class ConnectionEvent
    : SensorEvent
{
    public bool IsConnected { get; set; }
        public bool IsTrackerConnected { get; set; }
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Example: true, false and a null ErrorMsg yield IsConnected:True,
        /// IsTrackerConnected:False, Error Message: followed by nothing, because string.Format
        /// writes null as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("T-Scan Connection TCollect IsConnected:{0},  IsTrackerConnected:{1}, Error Message:{2}", IsConnected, IsTrackerConnected, ErrorMsg);
        }
    }
}
