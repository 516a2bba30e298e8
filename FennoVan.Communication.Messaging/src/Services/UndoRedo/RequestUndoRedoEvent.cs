/*
 * A service event with separate Undo and Redo flags. Both default to false and are set
 * independently.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UndoRedo{
[System.Serializable]
public class RequestUndoRedoEvent
    : ServiceEvent
{
    public bool Undo { get; set; }


        public bool Redo { get; set; }
    }
}
