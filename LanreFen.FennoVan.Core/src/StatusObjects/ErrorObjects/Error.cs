/*
 * Defines the error status objects: a base Error that fixes severity to Error and can chain an
 * inner error, and subclasses that each pick a category and may attach data such as a joint limit,
 * a collision point or a file name. Subclasses that override PopMessage return true; the rest
 * inherit false from StatusObject. Equality in StatusObject uses only the key and the runtime
 * type, so extra fields such as Acceleration, Limit or FileName never affect Equals.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
  [Serializable]
  public class Error : StatusObject
  {
    /// <summary>
    /// Passes Severity.Error to StatusObject, so every subclass reports Error severity whatever its
    /// category. The objectKey may be null, and many subclasses pass null.
    /// </summary>
    public Error(BfKey objectKey, Category category = Category.Other) : base(category, Severity.Error, objectKey) { }

    /// <summary>
    /// Chains another error as the cause. InnerError stays null when the other constructor is used.
    /// </summary>
    public Error(BfKey objectKey, Error inner, Category category = Category.Other) : base(category, Severity.Error, objectKey)
    {
      InnerError = inner;
    }

    public Error InnerError { get; }
  }

  [Serializable]
  public class AccelerationError : Error
  {
    /// <summary>
    /// The jointId becomes the ObjectKey. Two errors for the same joint are therefore Equal even
    /// when their acceleration or limit differ.
    /// </summary>
    public AccelerationError(BfKey jointId, double acceleration, double limit) : base(jointId, Category.Simulation)
    {
      Acceleration = acceleration;
      Limit = limit;
    }
    public double Acceleration { get; }
    public double Limit { get; }
  }

  [Serializable]
  public class ActiveMachineMissingError : Error
  {
    /// <summary>
    /// Carries no key, so all instances of this type are equal to each other and share one hash
    /// code.
    /// </summary>
    public ActiveMachineMissingError() : base(null, Category.General)
    {
    }
  }

  [Serializable]
  public class ActiveSensorMissingError : Error
  {
    public ActiveSensorMissingError() : base(null, Category.General)
    {
    }
  }

  public class AlignmentSolverFailedError : Error
  {
    public AlignmentSolverFailedError() : base(null, Category.Modelling)
    {
    }

    public override bool PopMessage
    {
      get { return true; }
    }
  }

  [Serializable]
  public class CalibrationUnderConstrainedError : Error
  {
    public CalibrationUnderConstrainedError(BfKey objectId) : base(objectId, Category.Calibration)
    {
    }
  }

  [Serializable]
  public class CollisionError : Error
  {
    /// <summary>
    /// The collisions list is stored by reference, so later changes the caller makes to it show
    /// through Infos.
    /// </summary>
    public CollisionError(BfKey objectId, Math.Point collisionPoint, System.Collections.Generic.List<BfKey> collisions) : base(objectId, Category.Collision)
    {
      Infos = collisions;
      CollisionPoint = collisionPoint;
    }

    public Math.Point CollisionPoint { get; }
    public System.Collections.Generic.List<BfKey> Infos { get; }
  }

  [Serializable]
  public class ExecutionFailedError : Error
  {
    public ExecutionFailedError() : base(null, Category.Execution)
    {

    }
    /// <summary>
    /// Wraps the cause while keeping a null key and the Execution category.
    /// </summary>
    public ExecutionFailedError(Error inner) : base(null, inner, Category.Execution)
    {

    }
    public override bool PopMessage { get { return true; } }
  }

  [Serializable]
  public class FitExtractionFailedError : Error
  {
    public FitExtractionFailedError() : base(null, Category.General)
    {
    }

    public override bool PopMessage
    {
      get { return true; }
    }
  }

  [Serializable]
  public class ForLoopError : TaskError
  {
    public ForLoopError(BfKey cmdId) : base(cmdId)
    {
    }
  }

  [Serializable]
  public class KinematicsInvalidError : Error
  {
    public KinematicsInvalidError(BfKey machineId) : base(machineId, Category.Simulation)
    {
    }
  }

  [Serializable]
  public class KinematicsOrLimitError : Error
  {
    public KinematicsOrLimitError(BfKey objectKey) : base(objectKey, Category.Planning)
    {
    }
  }

  [Serializable]
  public class KinematicsMissmatchError : Error
  {
    public KinematicsMissmatchError(BfKey objectKey) : base(objectKey, Category.Modelling) { }
  }

  [Serializable]
  public class LaserTrackerError : Error
  {
    /// <summary>
    /// Takes a message rather than a key, so ObjectKey is null. The category defaults to
    /// Simulation, but callers may pass another.
    /// </summary>
    public LaserTrackerError(string errorMsg, Category category = Category.Simulation)
      : base(null, category)
    {
      ErrorMsg = errorMsg;
    }

    public string ErrorMsg { get; }
  }

  [Serializable]
  public class LimitError : Error
  {
    /// <summary>
    /// Keyed by the joint. The state and the limit are kept only as data and take no part in
    /// equality.
    /// </summary>
    public LimitError(BfKey jointId, double state, double limit) : base(jointId, Category.Simulation)
    {
      State = state;
      Limit = limit;
    }
    public double State { get; }
    public double Limit { get; }
  }

  [Serializable]
  public class PluginConnectionError : Error
  {
    public PluginConnectionError(BfKey machineId) : base(machineId, Category.Execution) { }
    public PluginConnectionError(BfKey machineId, Error inner) : base(machineId, inner, Category.Execution) { }
    public override bool PopMessage
    {
      get
      {
        return true;
      }
    }
  }

  [Serializable]
  public class ProgramNotValidatedError : Error
  {
    public ProgramNotValidatedError(BfKey programId) : base(programId, Category.Execution)
    {
    }
  }

  [Serializable]
  public class SensorIsAlreadyMeasuringError : Error
  {
    public SensorIsAlreadyMeasuringError(BfKey sensor) : base(sensor, Category.Metrology) { }
  }

  /// <summary>
  /// Base for command errors. It fixes the category to Execution and uses the command id as the
  /// key, and its subclasses only differ by type.
  /// </summary>
  [Serializable]
  public class TaskError : Error
  {
    public TaskError(BfKey cmdId) : base(cmdId, Category.Execution) { }
  }

  [Serializable]
  public class TaskExecutionError : TaskError
  {
    public TaskExecutionError(BfKey cmdId) : base(cmdId) { }
  }

  [Serializable]
  public class TaskPreconditionError : TaskError
  {
    public TaskPreconditionError(BfKey cmdId) : base(cmdId) { }
  }

  [Serializable]
  public class TimedOutError : Error
  {
    public TimedOutError(BfKey commandId) : base(commandId, Category.Execution) { }
    public TimedOutError(BfKey commandId, Error inner) : base(commandId, inner, Category.Execution) { }
  }

  [Serializable]
  public class ImportCadError : Error
  {
    public ImportCadError(string fileName) : base(null, Category.General)
    {
      FileName = fileName;
    }
    public string FileName { get; }
    public override bool PopMessage { get { return true; } }
  }

  [Serializable]
  public class ServiceBusyError : Error
  {
    /// <summary>
    /// Unlike most errors here, the caller chooses the category. The service name is data only.
    /// </summary>
    public ServiceBusyError(string serviceName, Category category) : base(null, category) { ServiceName = serviceName; }
    public string ServiceName { get; }
  }

  [Serializable]
  public class CanceledError : Error
  {
    /// <summary>
    /// Keyless and category defaults to Other, so equality depends on the type alone.
    /// </summary>
    public CanceledError(Category category = Category.Other) : base(null, category)
    {}

    public CanceledError(Error inner, Category category = Category.Other) : base(null, inner, category)
    { }
  }
}
