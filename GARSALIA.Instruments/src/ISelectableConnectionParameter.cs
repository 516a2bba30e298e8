/*
 * Exposes a read-only ConnectionParameter together with a read-write Selected flag.
 */
namespace GARSALIA.Instruments
{
    public interface ISelectableConnectionParameter
    {
        ConnectionParameter ConnectionParameter { get; }
        bool Selected { get; set; }
    }
}
