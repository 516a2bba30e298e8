/*
 * A service event holding two snap points and a Show flag, all of them settable after
 * construction.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Snaping
{
[System.Serializable]
public class SnappingInfoChangedEvent
    : ServiceEvent
{
    /// <summary>
    /// show defaults to true, so callers that omit it produce Show equal to true.
    /// </summary>
    public SnappingInfoChangedEvent (Point snapPoint1, Point snapPoint2, bool show = true)
    {
        SnapPoint1 = snapPoint1;
        SnapPoint2 = snapPoint2;
        Show = show;
    }


        public bool Show { get; set; }

        
        public Point SnapPoint1 { get; set; }

        
        public Point SnapPoint2 { get; set; }

    }
}
