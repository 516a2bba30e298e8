/*
 * A data event reporting a list of validation results for one item key, together with a settable
 * IsFinished flag.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Services.Validation;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Validation
{
[System.Serializable]
public class ValidationStateChangedEvent
    : DataEvent
{
    /// <summary>
    /// isFinished defaults to false. ValidationResult is getter-only, so Newtonsoft.Json has to
    /// supply it through this constructor.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public ValidationStateChangedEvent (
        BfKey itemId, List<ValidationInfoContainer> validationResult, bool isFinished = false)
        : base (itemId, true)
    {
        ValidationResult = validationResult;
        // This runs after the base constructor, so it overrides any IsUndoable value the base set
        // from its arguments.
        this.IsUndoable = false;
        IsFinished = isFinished;
    }

    [Newtonsoft.Json.JsonProperty]
        public List<ValidationInfoContainer> ValidationResult { get; }
        
        [Newtonsoft.Json.JsonProperty]
        public bool IsFinished { get; set; }
    }
}
