/*
 * Service event carrying imported Vertex primitives. The property has no setter, but the list it
 * refers to can still be changed.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Primitives;

namespace FennoVan.Communication.Messaging.Services.ImportExport
{
    [Serializable]
    public class VertexesImportEvent : ServiceEvent
    {
        public List<Vertex> Vertexes { get; }

        public VertexesImportEvent(List<Vertex> vertexes)
        {
            Vertexes = vertexes;
        }
    }
}
