/*
 * Declares one member that maps a signed int index to a uint.
 */
namespace ZalviRio.Scanner
{
    public interface IMStripeFilterStatic
    {
        uint GetUnsignedIndex (int SignedIndex);
    }
}
