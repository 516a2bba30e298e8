/*
 * Requests adding a command built from the active sensor, machine and command. It can also carry
 * the active program, a linked-machine flag and either linear or joint motion parameters.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddCommandEvent : RequestAddItemEvent
    {
        /// <summary>
        /// Newtonsoft uses this constructor, so program, flag and motion parameters come back only
        /// through their public setters.
        /// </summary>
        [JsonConstructor]
        public RequestAddCommandEvent(Type dataType, BfKey activeSensor, BfKey activeMachine, BfKey activeCommand)
            : base(null)
        {
            DataType = dataType;
            ActiveSensor = activeSensor;
            ActiveMachine = activeMachine;
            ActiveCommand = activeCommand;
        }

        public RequestAddCommandEvent(Type dataType, BfKey activeSensor, BfKey activeMachine, BfKey activeCommand, BfKey activeProgram, bool useLinkedMachine) : base(null)
        {
            DataType = dataType;
            ActiveSensor = activeSensor;
            ActiveMachine = activeMachine;
            ActiveCommand = activeCommand;
            ActiveProgram = activeProgram;
            UseLinkedMachines = useLinkedMachine;
        }

        /// <summary>
        /// This overload and the joint overload differ only in the parameter interface, so passing
        /// a null literal there needs a cast to pick one.
        /// </summary>
        public RequestAddCommandEvent(Type dataType, BfKey activeSensor, BfKey activeMachine, BfKey activeCommand, BfKey activeProgram, ILinearMotionParameters paramters, bool useLinkedMachine) : base(null)
        {
            DataType = dataType;
            ActiveSensor = activeSensor;
            ActiveMachine = activeMachine;
            ActiveCommand = activeCommand;
            ActiveProgram = activeProgram;
            // No constructor sets both LinearParameters and JointParameters; at least one of them
            // stays null.
            LinearParameters = paramters;
            UseLinkedMachines = useLinkedMachine;
        }

        public RequestAddCommandEvent(Type dataType, BfKey activeSensor, BfKey activeMachine, BfKey activeCommand, BfKey activeProgram, IJointMotionParameters parameters, bool useLinkedMachine) : base(null)
        {
            DataType = dataType;
            ActiveSensor = activeSensor;
            ActiveMachine = activeMachine;
            ActiveCommand = activeCommand;
            ActiveProgram = activeProgram;
            JointParameters = parameters;
            UseLinkedMachines = useLinkedMachine;
        }

        public BfKey ActiveSensor
        {
            get;
            set;
        }

        public BfKey ActiveMachine
        {
            get;
            set;
        }

        public BfKey ActiveCommand
        {
            get;
            set;
        }

        public BfKey ActiveProgram
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to false when the four-key constructor is used.
        /// </summary>
        public bool UseLinkedMachines { get; set; }

        public ILinearMotionParameters LinearParameters { get; set; }

        public IJointMotionParameters JointParameters { get; set; }
    }
}
