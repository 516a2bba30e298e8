/*
 * Represents a CAD primitive identified by a CadId and maps to and from CadPrimitive. It also
 * carries the CAD model exchange: RequestCadModelFromMetrology is raised locally to ask the
 * application for a model, and SetCadObject publishes the model bytes together with a freshly
 * converted CadPrimitive.
 */
using System;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Services.Metrology;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Parts;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Messages;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace LanreFen.A2M.API.Model.Primitives
{
    [Serializable]
    [LanreFen.FennoVan.Core.Attributes.TypeMapping(typeof(CadPrimitive))]
    public class MetrologyCadPrimitive : MetrologyPrimitive
    {
        public MetrologyCadPrimitive(Guid id)
            : base(id)
        {
        }

        [JsonConstructor]
        public MetrologyCadPrimitive()
        {
        }

        internal MetrologyCadPrimitive(global::FennoVan.Core.Data.Item item, IMetrologyConverter converter, IPublisher publisher)
            : base(item, converter, publisher)
        {
            CadPrimitive primitive = item as CadPrimitive;
            if(primitive == null)
                return;

            CadId = primitive.CadID;
        }

        /// <summary>
        /// A plain property: changing it publishes nothing, and the value reaches the host only
        /// through Map.
        /// </summary>
        public string CadId { get; set; }

        internal override global::FennoVan.Core.Data.Item Convert()
        {
            CadPrimitive cadPrimitive = new CadPrimitive();

            Map(cadPrimitive);

            return cadPrimitive;
        }

        internal override void Map(global::FennoVan.Core.Data.Item item)
        {
            base.Map(item);

            CadPrimitive cadPrimitive = item as CadPrimitive;
            if (cadPrimitive != null)
            {
                // Needs a parent that has its own parent; the Id two levels up becomes the
                // PhysicalParent. For a project's CAD entries, MetrologyProject.Map later sets it
                // to the part's Id.
                cadPrimitive.PhysicalParent = Parent.Parent.Id;
                cadPrimitive.CadID = CadId;
            }
        }

        public event EventHandler RequestCadModelFromMetrology;

        /// <summary>
        /// Raises the automation's request for this CAD model here, as a MetrologyRequestCadEvent
        /// from the host does.
        /// </summary>
        public void RequestCadModelFromAutomation()
        {
            FireRequestCadModelFromMetrology();
        }

        internal void FireRequestCadModelFromMetrology() => RequestCadModelFromMetrology?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Publishes regardless of IsInitialize. The array is set on the event as given, and the
        /// Item is built by Convert at call time.
        /// </summary>
        public void SetCadObject(byte[] cadModel)
        {
            _publisher.Publish(new MetrologyResponseCadEvent
            {
                CadModel = cadModel,
                Item = Convert()
            });
        }
    }
}
