/*
 * Lists the power kinds stored on a PowerObject; Mains is 0.
 */
namespace GARSALIA.Instruments
{
    public enum PowerType
    {
        Mains,
        Battery,
        PowerOverEthernet,
        BatteryProblem
    }
}
