/*
 * A validation event with no fields; its type alone carries its meaning.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.Validation
{
[System.Serializable]
public class RunValidationEvent
    : ValidationEvent
{
    }
}
