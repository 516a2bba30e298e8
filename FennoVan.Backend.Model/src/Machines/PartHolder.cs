/*
 * Extends the base robot with a link to one Robot, held in a DependencyProperty. The link is
 * handed to the converter as a reference at load, written out as the robot's Id in Convert, and
 * resolved from a key through the model manager when a property change arrives. Dropping a robot
 * sets the link; dropping a fixture mounts it on this holder's flange.
 */
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Fixtures;
using System.Collections.Generic;
using System.Linq;

namespace FennoVan.Backend.Model.Machines
{
	[TypeMapping(typeof(FennoVan.Core.Data.Machines.PartHolder))]
	public class PartHolder : BaseRobot
	{
		private readonly DependencyProperty _linkedRobot;

		internal PartHolder(IModelManager modelManager) : base(modelManager)
		{
			_linkedRobot = new DependencyProperty(this, nameof(LinkedRobot), false);
		}

		internal PartHolder(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			// The property is created before the type check, so LinkedRobot has a backing property
			// even when the item is not a data PartHolder.
			_linkedRobot = new DependencyProperty(this, nameof(LinkedRobot), false);

			if (!(item is FennoVan.Core.Data.Machines.PartHolder partHolder)) return;

			if (partHolder.LinkedRobot != null)
			{
				// The stored reference is given to the converter together with the property
				// instead of being resolved here; a null link skips registration and leaves the
				// property empty.
				converter.RegisterReference(_linkedRobot, partHolder.LinkedRobot);
			}
		}

		public override string DefaultName { get; } = "Part Holder";

		public Robot LinkedRobot
		{
			get => _linkedRobot.Get<Robot>();
			set => _linkedRobot.SetAndNotify(value);
		}

		public override FennoVan.Core.Data.GraphicLayer Layer => FennoVan.Core.Data.GraphicLayer.PartHolder;

		public override void Drop(List<Item> dropItems, DropPosition dropPosition)
		{
			// Only a single item dropped inside is handled. An empty list passes both checks, but
			// FirstOrDefault then yields null and matches neither case.
			if (dropItems.Count > 1) return;

			if (dropPosition != DropPosition.Inside) return;

			// case drop robot
			if (dropItems.FirstOrDefault() is Robot robot)
			{
				LinkedRobot = robot;
			}

			// case drop workspace item
			if (dropItems.FirstOrDefault() is Fixture dropWorkspaceItem)
			{
				// The fixture's transform becomes relative to PosState while keeping its absolute
				// placement: with PosState a shift of (1,0,0) and the fixture at (3,0,0), the new
				// local transform is a shift of (2,0,0).
				dropWorkspaceItem.Transform = PosState.Inverse() * dropWorkspaceItem.AbsoluteTransform;
				Flange.Tool = dropWorkspaceItem;
			}
		}

		internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
		{
			if (item is FennoVan.Core.Data.Machines.PartHolder partHolder)
			{
				if (LinkedRobot != null)
				{
					// Only the Id is written; with no link the data field is left as it was.
					partHolder.LinkedRobot = LinkedRobot.Id;
				}
			}

			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case nameof(LinkedRobot):
					// A value that is not a BfKey, or a key the manager cannot resolve to a Robot,
					// leaves the link unchanged.
					if (ModelManager.TryResolve(newValue as BfKey, out Robot robot))
					{
						_linkedRobot.Set(robot);
					}
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
