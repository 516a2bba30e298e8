/*
 * Represents a machine that owns one kinematic Model, a live and a shadow joint/position state, a
 * home position, and controller, solver and network settings. Both constructors create or load the
 * Model and register the machine as its parent, so Flange, initialization, deletion and tree
 * iteration can pass through to it. Convert writes the persistent fields back to a data Machine.
 * OnPropertyChanged stores incoming values straight into the backing fields by property name. The
 * shadow states and ConnectionState are neither read by the loading constructor nor written by
 * Convert.
 */
using System;
using System.Net;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data.Machines;
using FennoVan.Core.Data.Machines;
using FennoVan.Core.Data.Machines.Controller;
using FennoVan.Core.Data.Modelling;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Threading;
using LanreFen.FennoVan.Core.Logging;
using FennoVan.Backend.Common;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Modelling;
using FennoVan.Backend.Model.Conversion;
using LanreFen.FennoVan.Core.Data.Collision;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Core.Data.Framework;
using ModelToDataConverter = FennoVan.Backend.Model.Conversion.ModelToDataConverter;

namespace FennoVan.Backend.Model.Machines
{
	[TypeMapping(typeof(FennoVan.Core.Data.Machines.Machine))]
	public abstract class Machine : PhysicalItem, ISnappableModel
	{
		private Modelling.Model _model;
		private JointSet _jointState = new JointSet(0);
		private Transform _posState = Transform.Identity;
		private JointSet _shadowJointState = new JointSet(0);
		private Transform _shadowPosState = Transform.Identity;
		private JointSet _homePosition = new JointSet();
		private IPAddress _ipAddress = new IPAddress(new byte[] { 192, 168, 0, 1 });
		private ControllerParameter _controllerParameter = new ControllerParameter();
		private SolverSettings _solverSettings = new SolverSettings();

		internal Machine(IModelManager modelManager) : base(modelManager)
		{
			// Passing null as the collection leaves the model with no main collection; the machine
			// holds it only through _model.
			_model = modelManager.Create<Modelling.Model>();
			_model.DependencyManager.SetParent(this, null);
			// Only a newly created machine gets an external collider type; a loaded one keeps
			// whatever the base constructor set.
			ColliderType = ColliderType.External;
		}

		internal Machine(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			// For any other item type every field keeps its initializer and _model is never
			// assigned.
			if (!(item is FennoVan.Core.Data.Machines.Machine machine)) return;

			_model = converter.Create<Modelling.Model>(machine.Model);
			_model.DependencyManager.SetParent(this, null);
			// The states are cloned so the model does not share instances with the data item. A
			// missing state in the data becomes null here instead of the initializer value.
			_jointState = machine.JointState?.Clone();
			_posState = machine.PosState?.Clone();
			_homePosition = machine.HomePosition?.Clone();
			// Unlike the states, these three fall back to fresh defaults when missing and are not
			// cloned, so the instance is shared with the data item.
			_controllerParameter = machine.ControllerParameter ?? new ControllerParameter();
			_solverSettings = machine.SolverSettings ?? new SolverSettings();
			_ipAddress = machine.IpAddress ?? new IPAddress(new byte[] { 192, 168, 0, 1 });
		}

		public override FennoVan.Core.Data.GraphicLayer Layer { get; } = FennoVan.Core.Data.GraphicLayer.Robots;

		public override string DefaultName { get; } = "Machine";

		/// <summary>
		/// Reads through to the Model, so it needs Model to be set.
		/// </summary>
		public Flange Flange => Model.Flange;
		public Modelling.Model Model { get => _model; set => Set(ref _model, value); }
		public JointSet JointState { get => _jointState; set => Set(ref _jointState, value); }
		public Transform PosState { get => _posState; set => Set(ref _posState, value); }
		public JointSet ShadowJointState { get => _shadowJointState; set => Set(ref _shadowJointState, value); }
		public Transform ShadowPosState { get => _shadowPosState; set => Set(ref _shadowPosState, value); }
		public JointSet HomePosition { get => _homePosition; set => Set(ref _homePosition, value); }
		public IPAddress IpAddress { get => _ipAddress; set => Set(ref _ipAddress, value); }
		public ControllerParameter ControllerParameter { get => _controllerParameter; set => Set(ref _controllerParameter, value); }
		public SolverSettings SolverSettings { get => _solverSettings; set => Set(ref _solverSettings, value); }
		public ConnectionState ConnectionState { get; private set; }

		/// <summary>
		/// The model is initialized before the machine's own base initialization; deletion below
		/// follows the same order.
		/// </summary>
		protected override void OnInitializing(bool publish)
		{
			Model.InitializeInternal(publish);
			base.OnInitializing(publish);
		}

		protected override void OnDeleting()
		{
			Model.DeleteInternal();
			base.OnDeleting();
		}

		/// <summary>
		/// The machine's own items come first, then every item of its model, so a caller sees the
		/// machine before its model parts.
		/// </summary>
		internal override void IterateAllTopDown(Action<Item> actionOnItem)
		{
			base.IterateAllTopDown(actionOnItem);
			Model.IterateAllTopDown(actionOnItem);
		}

		internal override void IterateTreeTopDown(Action<Item> actionOnItem)
		{
			base.IterateTreeTopDown(actionOnItem);
			Model.IterateTreeTopDown(actionOnItem);
		}

		internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
		{
			if (item is FennoVan.Core.Data.Machines.Machine machine)
			{
				// The model goes through the converter, the states are cloned, and the three
				// settings objects are passed by reference.
				machine.Model = converter.Convert<FennoVan.Core.Data.Modelling.Model>(Model);
				machine.JointState = JointState?.Clone();
				machine.PosState = PosState?.Clone();
				machine.HomePosition = HomePosition?.Clone();
				machine.ControllerParameter = ControllerParameter;
				machine.SolverSettings = SolverSettings;
				machine.IpAddress = IpAddress;
			}

			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				// This case is the only write to ConnectionState shown here, since its setter is
				// private.
				case nameof(ConnectionState):
					ConnectionState = (ConnectionState)newValue;
					break;
				case nameof(JointState):
					_jointState = (JointSet)newValue;
					break;
				case nameof(PosState):
					_posState = (Transform)newValue;
					break;
				case nameof(ShadowJointState):
					_shadowJointState = (JointSet)newValue;
					break;
				case nameof(ShadowPosState):
					_shadowPosState = (Transform)newValue;
					break;
				case nameof(HomePosition):
					_homePosition = (JointSet)newValue;
					break;
				case nameof(ControllerParameter):
					_controllerParameter = (ControllerParameter)newValue;
					// A zero program override is logged as an error, but the value has already
					// been stored and stays in place.
					if (BfMath.IsZero(_controllerParameter.ProgramOverride))
					{
						Logger.Get(this).Error("Program override cannot be set to 0");
					}
					break;
				case nameof(SolverSettings):
					_solverSettings = (SolverSettings)newValue;
					break;
				case nameof(IpAddress):
					_ipAddress = (IPAddress)newValue;
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
