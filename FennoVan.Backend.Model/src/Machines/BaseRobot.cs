/*
 * Abstract machine that adds a network port and an owned list of calibrations to Machine, and can
 * build a new calibration by walking the whole model. On load, the constructor copies the port and
 * converts each stored calibration. Convert writes both back before the base conversion runs.
 * Remote edits arrive through OnPropertyChanged and OnListChanged and go either to the port field
 * or to the Calibrations collection. Initialization, deletion and both top-down iterations also
 * forward to that collection.
 */
using System;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Modelling.Components;
using FennoVan.Backend.Model.Modelling.Components.Offsets;
using FennoVan.Backend.Model.Modelling.Joints;
using FennoVan.Backend.Model.Modelling.Joints.Couplings;
using FennoVan.Backend.Model.Tools;
using FennoVan.Communication.Messaging.Data;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Machines
{
    [TypeMappingAttribute(typeof (Core.Data.Machines.BaseRobot))]
    public abstract class BaseRobot : Machine
    {
        /// <summary>
        /// The default is kept when the robot is created empty, or when it is loaded from an item
        /// that is not a data BaseRobot.
        /// </summary>
        private int _port = 6008;

        internal BaseRobot(IModelManager modelManager)
            : base(modelManager)
        {
            Calibrations = new ObservableCollection(this, nameof(Calibrations), ModelManager);
        }

        internal BaseRobot(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // The collection is created before the type check, so Calibrations is never null, even
            // when item is not a data BaseRobot and the constructor returns early.
            Calibrations = new ObservableCollection(this, nameof(Calibrations), ModelManager);

            var baseRobot = item as Core.Data.Machines.BaseRobot;
            if (baseRobot == null) return;

            // The converter turns each stored calibration into a model item, which is then added
            // with AddOnLoad rather than Add.
            foreach (var c in baseRobot.Calibrations)
                Calibrations.AddOnLoad(converter.Create<Item>(c));

            _port = baseRobot.Port;
        }

        public override string DefaultName => @"Base Robot";

        public int Port
        {
            get { return _port; }
            set { Set(ref _port, value, nameof(Port)); }
        }

        public ObservableCollection Calibrations { get; }

        /// <summary>
        /// Calibrations are initialized and deleted before the base machine; Joint uses the
        /// opposite, base-first order for its couplings.
        /// </summary>
        protected override void OnInitializing(bool publish)
        {
            Calibrations.InitializeInternal(publish);
            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            Calibrations.DeleteInternal();
            base.OnDeleting();
        }

        /// <summary>
        /// The robot's base content is visited first and then every calibration, so a visitor sees
        /// the robot before its calibrations.
        /// </summary>
        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);

            Calibrations.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);

            Calibrations.IterateTreeTopDown(actionOnItem);
        }

        /// <summary>
        /// Builds a calibration for this robot holding one parameter set per calibratable item in
        /// the whole model, starting at Model.Root rather than at this robot. If the root is null,
        /// only the optional base set is added.
        /// </summary>
        public Calibrations.Calibration AddCalibration(bool calibrateBaseTransform)
        {
            var cal = ModelManager.Create<Calibrations.Calibration>();
            cal.Machine = this;

            if (calibrateBaseTransform)
            {
                var baseCal = ModelManager.Create<Calibrations.Parameters.BaseCalibrationParameters>();
                baseCal.Component = this;
                cal.Parameters.Add(baseCal);
            }

            // Links are tested first. A Link with a DhModifiedOffset gets Dh parameters, one with
            // a TransformOffset gets transform parameters, and any other Link gets none without
            // reaching the joint, coupling or tool tests. For example, a RotationalJoint gets
            // JointCalibrationParameters, while a Tool with Calibrate false gets nothing.
            Model.Root?.IterateAllTopDown(item =>
            {
                var creatParams = (Calibrations.Parameters.CalibrationParameters) null;

                var link = item as Link;
                if (link != null)
                {
                    if (link.Offset is DhModifiedOffset)
                        creatParams = ModelManager.Create<Calibrations.Parameters.DhCalibrationParameters>();
                    else if (link.Offset is TransformOffset)
                        creatParams = ModelManager.Create<Calibrations.Parameters.TransformCalibrationParameters>();
                }
                else
                {
                    if (item is Joint)
                        creatParams = ModelManager.Create<Calibrations.Parameters.JointCalibrationParameters>();
                    else if (item is Coupling)
                        creatParams = ModelManager.Create<Calibrations.Parameters.CouplingCalibrationParameters>();
                    else
                    {
                        var tool = item as Tool;
                        if (tool != null && tool.Calibrate)
                            creatParams = ModelManager.Create<Calibrations.Parameters.ToolCalibrationParameters>();
                    }
                }

                if (creatParams == null) return;
                creatParams.Component = item;
                cal.Parameters.Add(creatParams);
            });

            // The calibration is added only after the walk, so it is not visited while its own
            // parameters are being collected.
            Calibrations.Add(cal);
            return cal;
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var robot = item as Core.Data.Machines.BaseRobot;
            if (robot != null)
            {
                robot.Port = Port;

                foreach (var c in Calibrations)
                    robot.Calibrations.Add(converter.Convert<Core.Data.Calibrations.Calibration>(c));
            }
            

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof (Port):
                    // The field is written directly rather than through the Port setter. The
                    // unboxing cast needs a boxed int and throws on null or on any other type.
                    _port = (int) newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Only the Calibrations list is handled here; the base still receives every list
            // change, including this one.
            if (listName == Calibrations.ListName)
                Calibrations.HandleListChanged(listMessage);

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Calibrations.ListName)
                return Calibrations;

            return base.GetListByName(listName);
        }
    }
}
