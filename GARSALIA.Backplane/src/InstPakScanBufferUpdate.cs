/*
 * Field-less signal; InstrumentChangeQueueOut lists this type in its LatestOnlyTypes.
 */
namespace GARSALIA.Backplane;

public class InstPakScanBufferUpdate : InstPak
{
}
