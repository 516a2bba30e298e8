/*
 * A service event carrying one CursorTypes value in a settable property of the same name.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core;

namespace FennoVan.Communication.Messaging.Services.UI
{
[System.Serializable]
public class SetMouseCursorEvent
    : ServiceEvent
{

    public CursorTypes CursorTypes { get; set; }
    }
}
