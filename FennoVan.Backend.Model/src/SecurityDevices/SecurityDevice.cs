/*
 * Base model for security devices: a physical item that holds a state value and a reference
 * collection of the machines it secures. Loaded data registers each secured machine id with the
 * converter for later resolution, and Convert writes the ids and the state back. Dropping machines
 * inside the device adds them to the collection. List changes and list lookups under the name
 * "SecuredMachines" are routed to that collection, and every other name goes to the base class.
 */
using System.Collections.Generic;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Machines;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.SecurityDevices;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Collision;

namespace FennoVan.Backend.Model.SecurityDevices
{
	[TypeMapping(typeof(FennoVan.Core.Data.SecurityDevices.SecurityDevice))]
	public class SecurityDevice : PhysicalItem
	{
		private SecurityDeviceState _state;

		internal SecurityDevice(IModelManager modelManager)
			: base(modelManager)
		{
			// This name string ties the collection to the cases in OnListChanged and
			// GetListByName.
			SecuredMachines = new ObservableReferenceCollection(this, "SecuredMachines", ModelManager);
			ColliderType = ColliderType.Box;
		}

		internal SecurityDevice(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			SecuredMachines = new ObservableReferenceCollection(this, "SecuredMachines", ModelManager);

			var securityDevice = item as FennoVan.Core.Data.SecurityDevices.SecurityDevice;
			if (securityDevice != null)
			{
				// A null id list in the data is skipped, which leaves the collection empty.
				if (securityDevice.SecuredMachines != null)
				{
					foreach (var id in securityDevice.SecuredMachines)
					{
						converter.RegisterReference(SecuredMachines, id);
					}
				}

				_state = securityDevice.State;
			}
		}

        public override string DefaultName => "Security Device";

        public ObservableReferenceCollection SecuredMachines { get; }

		public SecurityDeviceState State
		{
			get { return _state; }
			set { Set(ref _state, value); }
		}

		/// <summary>
		/// Every security device reports Layer1 unless a subclass overrides this.
		/// </summary>
		public override GraphicLayer Layer => GraphicLayer.Layer1;

		/// <summary>
		/// A drop counts as securing only when it is Inside and every dropped item is a Machine.
		/// Any mix of item types goes to the base handling.
		/// </summary>
		public override void Drop(List<Item> dropItems, DropPosition dropPosition)
		{
			// TrueForAll is true for an empty list, so an empty Inside drop takes this branch and
			// adds nothing.
			if (dropItems.TrueForAll(drop => drop is Machine) && dropPosition == DropPosition.Inside)
			{
				SecuredMachines.AddRange(dropItems);
			}
			else
			{
				base.Drop(dropItems, dropPosition);
			}
		}

		internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
		{
			var securityDevice = item as FennoVan.Core.Data.SecurityDevices.SecurityDevice;
			if (securityDevice != null)
			{
				foreach (var machine in SecuredMachines)
				{
					// Ids are appended to whatever the data item's list already holds.
					securityDevice.SecuredMachines.Add(machine.Id);
				}
				securityDevice.State = State;
			}
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case "State":
					// The field is set directly, so Set is not called; the cast throws if newValue
					// is not a SecurityDeviceState.
					_state = (SecurityDeviceState)newValue;
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}

		public override void OnListChanged(string listName, ListChangedEvent listMessage)
		{
			switch (listName)
			{
				case "SecuredMachines":
					SecuredMachines.HandleListChanged(listMessage);
					break;
			}
			base.OnListChanged(listName, listMessage);
		}

		public override IObservableList<Item> GetListByName(string listName)
		{
			switch (listName)
			{
				case "SecuredMachines":
					return SecuredMachines;
			}
			return base.GetListByName(listName);
		}
	}
}
