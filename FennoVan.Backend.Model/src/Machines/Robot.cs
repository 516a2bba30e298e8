/*
 * Adds a Tools collection to the base robot and manages which tool sits on the flange. Add and
 * AddRange reset each new tool to hidden, detached and without collider, then activate the first
 * one only when the collection was empty. ActivateTool and DeactivateTool move a tool on and off
 * the flange of its owning machine, hiding any tool it replaces. Tools is loaded, converted,
 * initialized, deleted, iterated and looked up by list name together with the base robot. Dropping
 * a RobotExtension merges its model into this robot's model and deletes the extension item.
 */
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Fixtures;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Tools;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Communication.Messaging.Services.Preview;
using FennoVan.Core.Data.Machines;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Logging;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.StatusObjects.WarningObjects;
using LanreFen.FennoVan.Core.Threading;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FennoVan.Backend.Model.Machines
{
	[TypeMapping(typeof(FennoVan.Core.Data.Machines.Robot))]
	public class Robot : BaseRobot
	{
		internal Robot(IModelManager modelManager) : base(modelManager)
		{
			// Tools is created in both constructors before any type check, so it always exists.
			Tools = new ObservableCollection(this, nameof(Tools), ModelManager);
		}

		internal Robot(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			Tools = new ObservableCollection(this, nameof(Tools), ModelManager);

			if (!(item is FennoVan.Core.Data.Machines.Robot robot)) return;

			// load tools
			foreach (var tool in robot.Tools)
			{
				// Loaded tools go through AddOnLoad, not Add, so their flags are not reset and no
				// tool gets activated here.
				Tools.AddOnLoad(converter.Create<Item>(tool));
			}
		}

		public override string DefaultName { get; } = "Robot";

		/// <summary>
		/// Null when there is no flange or the flange holds something other than a Tool.
		/// </summary>
		public Tool Tool => Model.Flange?.Tool as Tool;

		public ObservableCollection Tools { get; }
		public override void Drop(List<Item> dropItems, DropPosition dropPosition)
		{
			if (dropItems.Count > 1) return;

			if (dropPosition != DropPosition.Inside) return;

			if (!(dropItems.FirstOrDefault() is RobotExtension extension)) return;

			// Steps of SetExtension done before an exception are not undone; the failure is logged
			// and a ModelInvalidWarning for the extension is sent.
			try
			{
				SetExtension(extension);
			}
			catch (Exception e)
			{
				Logger.Get(this).Error("Error while setting robot extension", e);
				ModelManager.Notify(new ModelInvalidWarning(extension.Id));
			}
		}

		public void Add(Tool tool)
		{
			// Checked before adding: the first tool into an empty list becomes active, a second
			// one stays hidden.
			var activateTool = Tools.Count == 0;

			tool.IsColliderEnabled = false;
			// Clearing IsAttachedToRobot is needed for activation, since ActivateTool returns
			// early for a tool that is already marked attached.
			tool.IsAttachedToRobot = false;
			tool.IsVisible = false;
			if (tool is TargetTool targetTool)
			{
				targetTool.IsManualTarget = false;
			}

			Tools.Add(tool);

			// need to add tool to model
			if (activateTool)
			{
				ActivateTool(tool);
			}
		}

		/// <summary>
		/// Same rules as Add: when the list was empty, only the first tool of the range is
		/// activated. An empty range leaves nothing active.
		/// </summary>
		public void AddRange(List<Tool> tools)
		{
			var activateTool = Tools.Count == 0;

			foreach (var tool in tools)
			{
				tool.IsColliderEnabled = false;
				tool.IsAttachedToRobot = false;
				tool.IsVisible = false;
				if (tool is TargetTool targetTool)
				{
					targetTool.IsManualTarget = false;
				}
			}

			Tools.AddRange(tools);

			// need to add tool to model 
			if (activateTool && tools.Count > 0)
			{
				// Only the first tool of the range is activated, because the check was made before
				// any of them were added.
				ActivateTool(tools.FirstOrDefault());
			}
		}

		public static void ActivateTool(Tool tool)
		{
			// Already attached means nothing to do. Without an owning machine the tool is marked
			// visible and attached but gets no physical parent.
			if (tool.IsAttachedToRobot) return;

			var flange = tool.FindParent<Machine>()?.Model.Flange;
			if (flange == null)
			{
				tool.IsVisible = true;
				tool.IsAttachedToRobot = true;
				return;
			}

			// The tool on the flange is hidden and detached first, so only the new tool stays
			// attached to that flange.
			if (flange.Tool is Tool flangeTool)
			{
				flangeTool.IsVisible = false;
				flangeTool.PhysicalParent = null;
				flangeTool.IsAttachedToRobot = false;
				flangeTool.IsColliderEnabled = false;
			}

			// The tool takes the flange as its physical parent before the flange records it as its
			// tool.
			tool.PhysicalParent = flange;
			tool.IsVisible = true;
			tool.IsAttachedToRobot = true;
			tool.IsColliderEnabled = true;
			flange.Tool = tool;
		}

		public static void DeactivateTool(Tool tool)
		{
			// Only attached tools are handled. The flange is looked up through the owning Robot,
			// and without one the tool is only hidden and its flags cleared.
			if (!tool.IsAttachedToRobot) return;

			var flange = tool.FindParent<Robot>()?.Model.Flange;
			if (flange == null)
			{
				tool.IsVisible = false;
				tool.IsAttachedToRobot = false;
				tool.IsColliderEnabled = false;
				return;
			}

			tool.IsVisible = false;
			tool.PhysicalParent = null;
			tool.IsAttachedToRobot = false;
			tool.IsColliderEnabled = false;
			flange.Tool = null;
		}

		protected override void OnInitializing(bool publish)
		{
			// The tools are initialized before the base robot; deletion below uses the same order.
			Tools.InitializeInternal(publish);
			base.OnInitializing(publish);
		}

		protected override void OnDeleting()
		{
			Tools.DeleteInternal();
			base.OnDeleting();
		}

		internal override void IterateAllTopDown(Action<Item> actionOnItem)
		{
			base.IterateAllTopDown(actionOnItem);
			Tools.IterateTopDown(actionOnItem);
		}

		internal override void IterateTreeTopDown(Action<Item> actionOnItem)
		{
			base.IterateTreeTopDown(actionOnItem);
			Tools.IterateTreeTopDown(actionOnItem);
		}

		public void SetExtension(RobotExtension extension)
		{
			// The new home position is built from the extension's and this robot's current home
			// position before the model changes.
			var homePos = new JointSet(extension.HomePosition, HomePosition);

			// all joints of the extension are now external, because they belong to another controller
			// the extension actually belongs to the robot, but the controller will not care
			extension.Model.Root?.Iterate(link =>
			{
				var joint = link.Joint;
				if (joint != null)
				{
					joint.IsExternal = true;
				}
			});

			// The extension's model is merged first, then the new home position is set and a
			// preview for it is published; the extension item is deleted last.
			Model.SetExtension(extension.Model);
			HomePosition = homePos;
			ModelManager.Publish(new ShowMachinePreviewEvent(HomePosition, Id));

			// finally delete extenion
			extension.Delete();
		}

		internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
		{
			if (item is FennoVan.Core.Data.Machines.Robot robot)
			{
				// Each tool is converted and appended in the order of the collection.
				foreach (var tool in Tools)
				{
					robot.Tools.Add(converter.Convert<FennoVan.Core.Data.Tools.Tool>(tool));
				}
			}

			base.Convert(converter, item);
		}

		public override void OnListChanged(string listName, ListChangedEvent listMessage)
		{
			// Change events for the Tools list are applied here and still passed on to the base.
			if (listName == Tools.ListName)
			{
				Tools.HandleListChanged(listMessage);
			}

			base.OnListChanged(listName, listMessage);
		}

		public override IObservableList<Item> GetListByName(string listName)
		{
			// Looking up the Tools name returns this collection; any other name is left to the
			// base.
			if (listName == Tools.ListName)
			{
				return Tools;
			}

			return base.GetListByName(listName);
		}
	}
}
