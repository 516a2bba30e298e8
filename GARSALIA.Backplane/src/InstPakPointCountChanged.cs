/*
 * Field-less signal; InstDataQueueIn lists this type in its LatestOnlyTypes.
 */
namespace GARSALIA.Backplane;

public class InstPakPointCountChanged : InstPak
{
}
