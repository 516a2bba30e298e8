/*
 * A service event carrying one BfKey, Context, in a settable property.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.UI
{
[System.Serializable]
public class PopContextMenuEvent
    : ServiceEvent
{
    public BfKey Context { get; set; }
    }
}
