/*
 * Traffic light contract with an enable switch, a green state, and per-object process acquire and
 * release.
 */
namespace LanreFen.FennoVan.Core.Logging
{
    public interface ITrafficLight
    {
        bool IsGreen { get; }
        bool IsEnabled { get; set; }
        void AquireProcess(object obj);
        void ReleaseProcess(object obj);
    }
}
