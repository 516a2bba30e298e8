/*
 * Announces the keys of the selected items, with a flag for whether to show them.
 */
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Selection
{
    public class SelectedItemsChangedEvent : ServiceEvent
    {
        public List<BfKey> Items { get; set; }

        public bool ShowIt { get; set; }
    }
}
