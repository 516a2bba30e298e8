/*
 * Keeps one LabelDragHelper per characteristic index, creating each one on first request, and
 * routes drag events for an index to the adjust-characteristic command. Only the index-to-helper
 * dictionary is serialized. After deserialization, Restore must give the facade and toy to the
 * manager and to every stored helper before drags or new lookups use them. ProcessorRefresh passes
 * from the manager down to each helper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Helpers
{
    [Serializable]
    public class LabelManager : RefreshableVmBase, ISerializable
    {
        private IFacade _facade;
        private PhysicalToy _toy;

        /// <summary>
        /// Keyed by characteristic index; this is the only state GetObjectData writes.
        /// </summary>
        private GarsaliaThreadSafeDictionary<int, LabelDragHelper> _labels = new GarsaliaThreadSafeDictionary<int, LabelDragHelper>();

        /// <summary>
        /// Keep track of drag state so we can allows/disallow adjusting multiple times in adjust-characteristic command.
        /// </summary>
        public bool InDrag { get; set; } = true;

        public LabelManager(IFacade facade, PhysicalToy toy )
        {
            _facade = facade;
            _toy = toy;
        }

        /// <summary>
        /// Rebinds the references that are not serialized; helpers that GetOffsetOrAdd creates
        /// later take whatever facade and toy the manager holds at that moment.
        /// </summary>
        public void Restore(IFacade facade, PhysicalToy toy)
        {
            _facade = facade;
            _toy = toy;

            foreach ( var kv in _labels )
                kv.Value.Restore(facade, toy );
        }


        #region Serialization

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("LabelInfo", _labels);
        }

        // The special constructor is used to deserialize values.
        protected LabelManager(SerializationInfo info, StreamingContext context)
        {
            info.GetValue("LabelInfo", out _labels);
        }

        #endregion

        /// <summary>
        /// Lookup-or-create: an unseen index gets a new helper whose offset starts at 0.5, so
        /// GetOffsetForIdx(7) on a fresh manager returns 0.5 and leaves index 7 stored.
        /// </summary>
        private ILabelInfo GetOffsetOrAdd(int obIdx)
        {
            if(!_labels.TryGetValue(obIdx, out var offset ))
            {
                offset = new LabelDragHelper(_facade, _toy, obIdx);
                var kv = new KeyValuePair<int, LabelDragHelper>(obIdx, offset);
                _labels.Add(kv);
            }

            return offset;
        }

        public ILabelInfo GetLabelInfo(int obIdx)
        {
            return GetOffsetOrAdd(obIdx);
        }

        public double GetOffsetForIdx(int obIdx)
        {
            return GetOffsetOrAdd(obIdx).CurrentOffset;
        }

        /// <summary>
        /// While InDrag is true, the static adjust call is used and its result is discarded;
        /// otherwise a command object carrying both the start and end positions is built and run.
        /// </summary>
        public void DragEvent(int obIdx, NVector startPosWorld, NVector endPosWorld, Ray selectionRay)
        {
            if (InDrag)
                AdjustDimensionableCharacteristicCommand.AdjustCharacteristic(_facade, _toy.GetViewModel<IPhysicalToyViewModel>(), obIdx, endPosWorld, selectionRay, out _); // ignore results
            else
            {
                var cmd = new AdjustDimensionableCharacteristicCommand(_facade, _toy, obIdx, startPosWorld, endPosWorld, selectionRay);
                cmd.Run();
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            foreach ( var kv in _labels )
                kv.Value.ProcessorRefresh();
        }
    }
}
