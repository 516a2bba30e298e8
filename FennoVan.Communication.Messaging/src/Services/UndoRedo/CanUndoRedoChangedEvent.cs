/*
 * A service event reporting two independent flags, CanUndo and CanRedo. Both are passed together
 * to the JSON constructor and each stays settable afterwards.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UndoRedo
{
[System.Serializable]
public class CanUndoRedoChangedEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public CanUndoRedoChangedEvent (bool canUndo, bool canRedo)
    {
        CanUndo = canUndo;
        CanRedo = canRedo;
    }

        public bool CanUndo { get; set; }

        public bool CanRedo { get; set; }
}
}
