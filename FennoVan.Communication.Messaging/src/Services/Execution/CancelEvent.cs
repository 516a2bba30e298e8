/*
 * An execution event with no data; its type alone is the message.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.Execution
{
[System.Serializable]
public class CancelEvent
    : ExecutionEvent
{
    }
}
