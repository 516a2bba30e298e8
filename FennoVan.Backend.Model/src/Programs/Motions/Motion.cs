/*
 * Abstract command that describes one motion. It holds a pose (Transform, relative to an optional
 * physical parent), the matching joint values (JointTarget) for a Machine with an optional Tool,
 * display settings and an owned list of Primitives. The parent, tool and machine are held in
 * DependencyProperty objects, which are registered by key with the converter while loading. The
 * UpdateMotion overloads keep the pose and the joints consistent by asking the machine's solver,
 * from the ISolverManager service, for inverse or forward kinematics. A solver failure is reported
 * through ModelManager.Notify. Changes to the tool, machine, joints or awaiting flag clear
 * IsValid, and dependency changes schedule an update through ModelManager.
 */
using System;
using FennoVan.Backend.Common.Solver;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Machines;
using FennoVan.Backend.Model.Modelling;
using FennoVan.Backend.Model.Modelling.Joints;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Backend.Model.Tools;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Framework;
using FennoVan.Core.Data.Primitives;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.InversionOfControl;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Math.Units;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors;

namespace FennoVan.Backend.Model.Programs.Motions
{
    [TypeMapping(typeof(FennoVan.Core.Data.Programs.Motions.Motion))]
    public abstract class Motion : Command, IMotion, IVisualModel, IDependency
    {
        #region Fields

        #region Dependencies
        /// <summary>
        /// Link to the visual item this motion's Transform is relative to. AbsoluteTransform
        /// composes through it.
        /// </summary>
        private readonly DependencyProperty _physicalParent;
        private readonly DependencyProperty _tool;
        /// <summary>
        /// Created with deleteOnRelease true, unlike the parent and tool links.
        /// </summary>
        private readonly DependencyProperty _machine;
        #endregion

        #region Properties
        /// <summary>
        /// Joint values ordered like Machine.Model.KinematicJoints, which is how GetJointTarget
        /// reads them by index.
        /// </summary>
        private JointSet _jointTarget = new JointSet();

        /// <summary>
        /// Local pose relative to PhysicalParent. It is the identity until it is set or loaded.
        /// </summary>
        private Transform _transform = Transform.Identity;
        private Color _color;
        private VisibilityStyle _visibilityStyle;
        private bool _isTransparent;
        private bool _showCoordinatesFrame;
        private bool _isVisible = true;
        private Material _material = Material.CreateNormalMaterial();
        private bool _isAwaited = true;
        #endregion
        #endregion

        #region Constructors
        internal Motion(IModelManager modelManager) : base(modelManager)
        {
            _physicalParent = new DependencyProperty(this, nameof(PhysicalParent), deleteOnRelease: false);
            _machine = new DependencyProperty(this, nameof(Machine), deleteOnRelease: true);
            _tool = new DependencyProperty(this, nameof(Tool), deleteOnRelease: false);
            Primitives = new ObservableCollection(this, nameof(Primitives), ModelManager);
        }

        internal Motion(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            _physicalParent = new DependencyProperty(this, nameof(PhysicalParent), deleteOnRelease: false);
            _machine = new DependencyProperty(this, nameof(Machine), deleteOnRelease: true);
            _tool = new DependencyProperty(this, nameof(Tool), deleteOnRelease: false);
            Primitives = new ObservableCollection(this, nameof(Primitives), ModelManager);

            var motion = item as Core.Data.Programs.Motions.Motion;
            if (motion == null)
            {
                return;
            }

            _transform = motion.Transform;
            _jointTarget = motion.JointTarget;
            // Color is the only field cloned on load. Convert clones it and JointTarget again on
            // the way out.
            _color = motion.Color?.Clone();
            _material = motion.Material;
            _isVisible = motion.IsVisible;
            _visibilityStyle = motion.VisibilityStyle;
            _isTransparent = motion.IsTransparent;
            _showCoordinatesFrame = motion.ShowCoordinatesFrame;
            _isAwaited = motion.IsAwaited;

            foreach (var primitive in motion.Primitives)
            {
                Primitives.AddOnLoad(converter.Create<Item>(primitive));
            }

            // References are handed to the converter with their data key instead of being resolved
            // here. A null key leaves the link empty.
            if (motion.PhysicalParent != null)
            {
                converter.RegisterReference(_physicalParent, motion.PhysicalParent);
            }

            if (motion.Tool != null)
            {
                converter.RegisterReference(_tool, motion.Tool);
            }

            if (motion.Machine != null)
            {
                converter.RegisterReference(_machine, motion.Machine);
            }

            // Forces every loaded motion to synchronous. Because this goes through the setter, it
            // also clears any IsValid value that was loaded.
            IsSynchronous = true;
        }
        #endregion

        #region Properties

        public GraphicLayer Layer => GraphicLayer.Motion;
        public override string DefaultName => @"Motion";

        public ObservableCollection Primitives { get; }
        public IVisualModel PhysicalParent
        {
            get => _physicalParent.Get<VisualItem>();
            set => _physicalParent.SetAndNotify(value);
        }
        public virtual JointSet JointTarget
        {
            get => _jointTarget;
            set => SetAndSetInvalid(ref _jointTarget, value);
        }

        public Transform Transform
        {
            get => _transform;
            // The callback notifies dependees and publishes the old and new pose. Unlike the
            // Transform message in OnPropertyChanged, this setter does not clear IsValid.
            set => SetNoEvent(ref _transform, value, (oldValue, newValue) =>
                                                     {
                                                         DependencyManager.NotifyDependeesOnChange();
                                                         ModelManager.PublishTransformChanged(this, oldValue, newValue, true);
                                                     });
        }

        public Transform AbsoluteTransform
        {
            // Absolute = parent absolute * local. The setter solves the same relation for the
            // local pose. Example with pure translations: parent at (100,0,0) and desired absolute
            // (150,0,0) give a local Transform of (50,0,0).
            get => PhysicalParent != null ? PhysicalParent.AbsoluteTransform * Transform : Transform;
            set
            {
                if (PhysicalParent == null)
                {
                    Transform = value;
                }
                else
                {
                    Transform = PhysicalParent.AbsoluteTransform.Inverse() * value;
                }
            }
        }

        /// <summary>
        /// Exposes the world pose to IMotion consumers as AbsoluteTransform.
        /// </summary>
        Transform IMotion.TransformInWorld => AbsoluteTransform;

        public Tool Tool
        {
            get => _tool.Get<Tool>();
            set
            {
                // Changing the tool alters the kinematic result, so the command is invalidated as
                // well.
                _tool.SetAndNotify(value);
                SetInvalid();
            }
        }

        /// <summary>
        /// Null when no tool is assigned, which the solver calls pass through unchanged.
        /// </summary>
        public BfKey ToolId => Tool?.Id;

        public Machine Machine
        {
            get => _machine.Get<Machine>();
            set
            {
                // Changing the machine invalidates the command, just as changing the tool does.
                _machine.SetAndNotify(value);
                SetInvalid();
            }
        }

        public BfKey MachineId => Machine?.Id;

        public Color Color
        {
            get => _color;
            set => Set(ref _color, value);
        }

        public Material Material
        {
            get => _material;
            set => Set(ref _material, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref _isVisible, value);
        }

        public VisibilityStyle VisibilityStyle
        {
            get => _visibilityStyle;
            set => Set(ref _visibilityStyle, value);
        }

        public bool IsTransparent
        {
            get => _isTransparent;
            set => Set(ref _isTransparent, value);
        }

        public bool ShowCoordinatesFrame
        {
            get => _showCoordinatesFrame;
            set => Set(ref _showCoordinatesFrame, value);
        }

        public bool IsAwaited
        {
            get => _isAwaited;
            // Changing whether the motion is awaited also invalidates the command.
            set => SetAndSetInvalid(ref _isAwaited, value);
        }

        public bool CanDrag => true;

        /// <summary>
        /// Walks up the chain of physical parents recursively and returns the first one of type T,
        /// or null once the chain ends.
        /// </summary>
        public T FindPhysicalParent<T>() where T : class
        {
            if (PhysicalParent is T parent)
            {
                return parent;
            }

            return PhysicalParent?.FindPhysicalParent<T>();
        }
        #endregion

        #region Methods
        protected override void OnInitializing(bool publish)
        {
            // Unlike Command, the base lists are initialized first and Primitives after.
            // OnDeleting follows the same order.
            base.OnInitializing(publish);
            Primitives.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
            Primitives.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            Primitives.IterateTopDown(actionOnItem);
        }

        /// <summary>
        /// Method to update motion. There are 2 options to provide new motion:
        /// 1. Transform
        /// 2. JointSet
        ///
        /// This method considers transfrom and update JointSet to fit desired machine.
        /// 
        /// </summary>
        public void UpdateMotion(Transform absolute)
        {
            // The pose is stored first. If the inverse solve then fails, the new Transform stays
            // in place while JointTarget keeps its old values.
            AbsoluteTransform = absolute;
            UpdateJointSetWithTransform();
        }

        /// <summary>
        /// Method to update joint set of Motion to fit Transform given as input
        /// </summary>
        public void UpdateJointSetWithTransform()
        {
            var solverManager = Services.Get<ISolverManager>();
            // Requires Machine to be set, because Machine.Id is read without a null check.
            var targetSolver = solverManager.GetSolver(Machine.Id);

            // Inverse kinematics for the world pose. The current JointTarget is passed along with
            // the pose and the tool id.
            var success = targetSolver.TryGetAbsoluteInverse(AbsoluteTransform, Tool?.Id, out var jointSet, JointTarget, false);
            if (!success)
            {
                ModelManager.Notify(new MotionUpdateFailedError(Id, success.Error));
                return;
            }

            JointTarget = jointSet;
        }

        /// <summary>
        /// Method to update motion. There are 2 options to provide new motion:
        /// 1. Transform
        /// 2. JointSet
        ///
        /// This method considers JointSet and update transform to fit desired machine.
        ///
        /// </summary>
        public void UpdateMotion(JointSet jointValues)
        {
            // Forward kinematics for the given joints. On failure, neither the pose nor the joints
            // change.
            var solverManager = Services.Get<ISolverManager>();
            var targetSolver = solverManager.GetSolver(Machine.Id);
            var success = targetSolver.TryGetAbsoluteForward(jointValues, Tool?.Id, out var absoluteTransform);
            if (!success)
            {
                ModelManager.Notify(new MotionUpdateFailedError(Id, success.Error));
                return;
            }

            // The pose is set before JointTarget, and both come from the same successful solve.
            AbsoluteTransform = absoluteTransform;
            JointTarget = jointValues;
        }

        /// <summary>
        /// Reads the configuration of the current JointTarget for the given robot type from the
        /// machine's solver. It also requires Machine to be set.
        /// </summary>
        public LanreFen.FennoVan.Core.Data.Motion.IConfiguration GetConfiguration(RobotType type)
        {
            var solverManager = Services.Get<ISolverManager>();
            var targetSolver = solverManager.GetSolver(Machine.Id);

            return targetSolver.GetConfiguration(JointTarget,type);
        }

        /// <summary>
        /// Splits JointTarget by the machine's joint kinds. Rotational joints become an Angle and
        /// all others a Length, and every value goes to the full set and to either the external or
        /// the primary set. Example: six rotational joints and one external linear axis give 6
        /// primary angles, 1 external length and 7 full values. JointTarget needs an entry for
        /// every kinematic joint.
        /// </summary>
        public IJointUnitTarget GetJointTarget(IUnitSystem unitSystem)
        {
            var jointTarget = Machine.Model.KinematicJoints;
            var primaryTarget = new JointUnitSet();
            var externalTarget = new JointUnitSet();
            var fullTarget = new JointUnitSet();

            for (var i = 0; i < jointTarget.Count; i++)
            {
                var joint = jointTarget[i];
                IUnitValue jointValue = joint is RotationalJoint
                                            ? new Angle(JointTarget[i], unitSystem)
                                            : new Length(JointTarget[i], unitSystem);

                fullTarget.Add(jointValue);

                if (joint.IsExternal)
                {
                    externalTarget.Add(jointValue);
                }
                else
                {
                    primaryTarget.Add(jointValue);
                }
            }

            return new JointUnitTarget(primaryTarget, externalTarget, fullTarget);
        }
        #endregion

        #region Convert

        /// <summary>
        /// References are stored as ids, and Layer is always Motion. Command.Convert runs
        /// afterwards for the shared fields and children.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Motions.Motion motion)
            {
                motion.JointTarget = JointTarget?.Clone();
                motion.Transform = Transform;
                motion.PhysicalParent = PhysicalParent?.Id;
                motion.Tool = Tool?.Id;
                motion.Machine = Machine?.Id;
                motion.Color = _color?.Clone();
                motion.Material = Material;
                motion.IsVisible = IsVisible;
                motion.VisibilityStyle = VisibilityStyle;
                motion.IsTransparent = IsTransparent;
                motion.ShowCoordinatesFrame = ShowCoordinatesFrame;
                motion.IsAwaited = IsAwaited;
                motion.Layer = Layer;

                foreach (Item primitive in Primitives)
                {
                    motion.Primitives.Add(converter.Convert<Primitive>(primitive));
                }
            }

            base.Convert(converter, item);
        }
        #endregion

        /// <summary>
        /// Takes a transform pushed from outside straight into the field, without the dependee and
        /// publish callback used by the setter.
        /// </summary>
        public override void OnTransformChanged(Transform transform)
        {
            _transform = transform;
            base.OnTransformChanged(transform);
        }

        /// <summary>
        /// Reference properties arrive as keys and are resolved through ModelManager. A key that
        /// cannot be resolved leaves the current link and IsValid untouched. Transform and
        /// JointTarget messages invalidate the command, unlike local Transform edits.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Color):
                    _color = (Color)newValue;
                    break;
                case nameof(Material):
                    _material = (Material)newValue;
                    break;
                case nameof(VisibilityStyle):
                    _visibilityStyle = (VisibilityStyle)newValue;
                    break;
                case nameof(IsVisible):
                    _isVisible = (bool)newValue;
                    break;
                case nameof(IsTransparent):
                    _isTransparent = (bool)newValue;
                    break;
                case nameof(ShowCoordinatesFrame):
                    _showCoordinatesFrame = (bool)newValue;
                    break;
                case nameof(IsAwaited):
                    _isAwaited = (bool)newValue;
                    break;
                case nameof(PhysicalParent):
                    if (ModelManager.TryResolve(newValue as BfKey, out VisualItem physicalParent))
                    {
                        _physicalParent.SetAndNotify(physicalParent);
                    }
                    break;
                case nameof(Tool):
                    if (ModelManager.TryResolve(newValue as BfKey, out Tool tool))
                    {
                        _tool.SetAndNotify(tool);
                        SetInvalid();
                    }
                    break;
                case nameof(Machine):
                    if (ModelManager.TryResolve(newValue as BfKey, out Machine machine))
                    {
                        _machine.SetAndNotify(machine);
                        SetInvalid();
                    }
                    break;
                case nameof(Transform):
                    _transform = (Transform)newValue;
                    SetInvalid();
                    break;
                case nameof(JointTarget):
                    _jointTarget = (JointSet)newValue;
                    SetInvalid();
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Primitives messages are matched by property name and handled before the base lists.
        /// </summary>
        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            if (listName == nameof(Primitives))
            {
                Primitives.HandleListChanged(listMessage);
            }

            base.OnListChanged(listName, listMessage);
        }

        /// <summary>
        /// A dependency change does not recompute anything here. ModelManager.ScheduleUpdate
        /// handles it.
        /// </summary>
        internal override void OnDependencyChanged()
        {
            ModelManager.ScheduleUpdate(this);
        }

        /// <summary>
        /// Resolves Primitives by name and defers every other name to Command.
        /// </summary>
        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Primitives.ListName)
            {
                return Primitives;
            }

            return base.GetListByName(listName);
        }
    }
}
