using System;
using System.Collections.Generic;
using System.Net;
using FennoVan.Core.Data.Framework;
using FennoVan.Core.Data.Interfaces;
using FennoVan.Core.Data.Modelling;
using FennoVan.Core.Data.Sensors.Settings;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Machines;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Machines;

/// <summary>
/// Shared robot data; motion state, mode, I/O and step state are live values and are not stored.
/// </summary>
[Serializable]
public class BaseRobot : Machine
{
    /// <summary>
    /// the current motion state (i.e., stopped, jogging, moving) of the machine (not controller)
    /// </summary>
    [JsonIgnore]
    public MachineMotionState MachineMotionState { get; set; }

    /// <summary>
    /// the current mode (auto or manual) of the controller software
    /// </summary>
    [JsonIgnore]
    public OperationMode OperationMode { get; set; }

    /// <summary>
    /// is stepped or stepping
    /// </summary>
    [JsonIgnore]
    public bool InStepThroughMode { get; set; }

    /// <summary>
    /// arm configuration of the machine as string, each bit of which defines the sign of a joint value in clockwise order, i.e. the last bit defines the sign of joint 6
    /// </summary>
    public string Configuration { get; set; }

    /// <summary>
    /// port on which the motion controller listens for connection from a client, default is 6008
    /// </summary>
    public int Port { get; set; } = 6008;

    /// <summary>
    /// Eight input and eight output channels; the arrays are not stored, so they are rebuilt empty
    /// on load.
    /// </summary>
    [JsonIgnore]
    public int[] Inputs { get; set; } = new int[8];
    [JsonIgnore]
    public bool[] Outputs { get; set; } = new bool[8];

    /// <summary>
    /// Calibrations are stored with the robot.
    /// </summary>
    public List<Calibrations.Calibration> Calibrations { get; set; } = new();
}

[Serializable]
public class RobotExtension : BaseRobot
{
}

/// <summary>
/// Links the part holder to a robot and a fixture by key, not by object.
/// </summary>
[Serializable]
public class PartHolder : BaseRobot
{
    /// <summary>
    /// robot to which this part holder is linked to
    /// </summary>
    public BfKey LinkedRobot { get; set; }

    /// <summary>
    /// fixture to which this part holder is linked to
    /// </summary>
    public BfKey Fixture { get; set; }
}

[Serializable]
public class Robot : BaseRobot
{
    /// <summary>
    /// a list of tools that are installed on the robot
    /// </summary>
    public List<Tools.Tool> Tools { get; set; } = new();
}

/// <summary>
/// Base for every machine. Only JointState, PosState, HomePosition, Model, address and settings are
/// stored; connection and shadow state are runtime only.
/// </summary>
[Serializable]
public abstract class Machine : PhysicalItem, ISnapable, IVisual, IRelevantForPlanning
{
    /// <summary>
    /// gives insight about synchronsiation with controller connectivity
    /// </summary>
    [JsonIgnore]
    public ConnectionState ConnectionState { get; set; }

    /// <summary>
    /// current joint values
    /// </summary>
    public JointSet JointState { get; set; }

    /// <summary>
    /// current position of the sensor coord system in world coordinates
    /// </summary>
    public Transform PosState { get; set; }

    /// <summary>
    /// shadow joint values
    /// </summary>
    [JsonIgnore]
    public JointSet ShadowJointState { get; set; }

    /// <summary>
    /// shadow position of the sensor coord system in world coordinates
    /// </summary>
    [JsonIgnore]
    public Transform ShadowPosState { get; set; }

    /// <summary>
    /// this is only needed if mathscript or framework is connected
    /// </summary>
    public JointSet HomePosition { get; set; }

    /// <summary>
    /// this machines model, definition of geometry represented by links, with associates joints
    /// </summary>
    public Model Model { get; set; }

    /// <summary>
    /// Null until set.
    /// </summary>
    public IPAddress IpAddress { get; set; }

    /// <summary>
    /// configuration parameter for the machines AMR
    /// </summary>
    public SolverSettings SolverSettings { get; set; } = new SolverSettings();

    /// <summary>
    /// Created with defaults, so it is not null after construction.
    /// </summary>
    public Controller.ControllerParameter ControllerParameter { get; set; } = new();
}
