using System;
using System.Collections.Generic;
using System.Linq;

using GARSALIA.Logging;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// This class contains related to instrument tasks.
    /// DECLARATION ONLY - NO VISUALS ALLOWED!!!!!
    /// </summary>
    [Serializable()]
    [System.Diagnostics.DebuggerDisplay("InstrumentAction AcType: {ActionType}")]
    public class InstrumentAction : ISerializable
    {
        #region Logging
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        #endregion
        #region Variables
        /// Use this to define new types of action commands.
        public enum AcType
        {
            notSet = 0,   //instrument default - no action
            Custom = 1,   //external - called as a result of command
            SinglePt = 2,   //constant - target is a point
            StablePt = 3,   //constant - target is a point
            SpatialScan = 4,   //constant - target is a line
            TemporalScan = 5,   //constant - target is a point with movement
            ExternalTrigger = 6,   //listening - trigger stepped or looped - step protocols get sequenced through
            TargetSearch = 7,   //"rqstTgtSrch" - finds and then holds on a point
            DriveToPoint = 8,   //"driveToPoint"
            GARSALIALineScanFilter = 9,   //line filters - zero, moving averages
            LevelMeas = 10,  //measure current level
            LevelMonitor = 11,  //measure current level
            Result = 12,   //Stores Measurement List
            SearchWindow = 13,   //Sets the search window for target detection        
            ScanWindow = 14,   //Sets the scanning window for the laser tracker 
            CurrentPosition = 15,  //Current Position of the Tracker or Scanner
            AutoScan = 16,  //Can be used to wake a scanner up from an alarm state or really just start a limit switch guarded scan
            PopUIwithOkButton = 17,  //Used as a way to send a message to the GUI that requires an OK confirmation by the user before returning
            SurfaceScan = 18,   // Used to list surface scan points
            SurfacePoints = 19,  // Used to list local surface areas
            autoUpdateCheckConfig = 20
        }

        /// <summary>
        /// Use this to describe the protocol as an enum. In the wider, broader sense,
        /// do not include "parameters" because this is part of the Device Instruction module.
        /// These are used by the logic layer to determine what the client has requested
        /// in an instruction.
        /// </summary>
        public AcType ActionType;
        /// <summary>
        /// This string is meant to be loaded from a file by the Device Instructions Module
        /// It will determine the Tag portion of the string when received from the user
        /// </summary>
        public string name = "Not Set";
        /// <summary>
        /// This parameter object is filled with all parameters that change the control of
        /// the instrument during execution of this action.
        /// </summary>
        public List<InstrumentActionParameter> parameters = new List<InstrumentActionParameter>();
        #endregion
        #region Construction/Deletion
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="type"></param>
        public InstrumentAction(AcType type)
        {
            ActionType = type;

        }//end constructor
        /// <summary>
        /// Copy Constructor for InstrumentAction
        /// </summary>
        /// <param name="src">The InstrumentAction object to be copied</param>
        public InstrumentAction(InstrumentAction src)
        {
            this.name = src.name;
            this.ActionType = src.ActionType;
            foreach (InstrumentActionParameter iap in src.parameters)
            {
                this.parameters.Add(iap.MakeCopy());
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns the first parameter whose name matches exactly. When none matches, a fresh
        /// default parameter is returned instead of null, so callers can always dereference the
        /// result but cannot tell a miss from a hit by null.
        /// </summary>
        public InstrumentActionParameter GetParameterByName(string paramName)
        {
            InstrumentActionParameter retVal = new InstrumentActionParameter();
            foreach (InstrumentActionParameter p in parameters)
            {
                if (p.name == paramName)
                {
                    // The stored instance is returned, not a copy, so changes made by the caller
                    // alter this action's parameter list.
                    retVal = p;
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Protected constructor for deserialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected InstrumentAction(SerializationInfo info, StreamingContext context)
        {
            // All three fields are read inside one try, and a failure on any of them silently
            // stops reading the rest. For example, if "parameters" is absent, ActionType stays at
            // its default of notSet and name stays "Not Set".
            try
            {
                //1)
                name = (string)info.GetValue("name", typeof(string));
                //2)
                parameters = (List<InstrumentActionParameter>)info.GetValue("parameters", typeof(List<InstrumentActionParameter>));
                //3)
                ActionType = (AcType)info.GetValue("ActionType", typeof(AcType));
            }
            catch
            {
                //Initial serialization by design may result in serializing a partial DAQ.
            }
        }
        /// <summary>
        /// Implementation for ISerializable Interface
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read in the deserialization constructor, or
            // saved profiles will load with default values.
            info.AddValue("name", name);
            info.AddValue("parameters", parameters);
            info.AddValue("ActionType", ActionType);
        }
        /// <summary>
        /// Operator override for "==" method
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public static bool operator ==(InstrumentAction b1, InstrumentAction b2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(b1, b2))
                return true;
            // If one is null, but not both, return false.
            if (((object)b1 == null) || ((object)b2 == null))
                return false;

            // Return true if the fields match:
            return b1.Equals(b2);
        }//end operator==
        /// <summary>
        /// Operator override for "!=" method
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public static bool operator !=(InstrumentAction b1, InstrumentAction b2)
        {
            // This relies on the == operator above, so null handling is the same: two nulls are
            // equal and a single null is unequal.
            if (b1 == b2)
                return false;
            else
                return true;
        }///end "!="


        /// <summary>
        /// Used to Test whether 2 instrument actions are equal
        /// </summary>
        /// <param name="obj">
        /// Another InstrumentAction
        /// </param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types
            InstrumentAction o = obj as InstrumentAction;
            if (o == null) return false;

            // Equality needs the same type, the same name (compared case-sensitively) and equal
            // parameters in the same order.
            if (ActionType != o.ActionType || name != o.name)
                return false;

            // SequenceEqual compares each pair of parameters with their own Equals, so reordering
            // the parameters makes two actions unequal.
            return parameters.SequenceEqual(o.parameters);
        }

        /// <summary>
        /// GetHashCode that is unique by default, and responding to any value set on the instrument actions.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // This hashes the parameter count, not the list reference, so two actions that Equals
            // reports as equal produce the same hash code. This matters when actions are used
            // as dictionary or set keys.
            return name.GetHashCode() ^ parameters.Count.GetHashCode() ^ ActionType.GetHashCode();
        }
        /// <summary>
        /// Trace out current data over a log appender
        /// </summary>
        public void TraceOut()
        {
            logger.Debug("InstrumentAction: ");
            logger.Debug("Name: " + name + " Type: " + ActionType.ToString());
            logger.Debug(" Parameters:");
            foreach (InstrumentActionParameter pp in parameters)
            {
                pp.TraceOut();
            }

        }
        #endregion Public Methods
    }
    /// <summary>
    /// Class for serializing and deserializing instrument actions that the
    /// instrument knows how to do
    /// </summary>
    [Serializable()]
    public class ActionProfiles : ISerializable
    {
        #region Members
        // Logger
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        /// <summary>
        /// Instrument Actions contained in this profile
        /// </summary>
        public List<InstrumentAction> acs = new List<InstrumentAction>();
        #region Construction/Deletion
        /// <summary>
        /// Default constructor
        /// </summary>
        public ActionProfiles()
        {

        }//end constructor
        /// <summary>
        /// Delivers the first action matching the supplied name.
        /// </summary>
        /// <param name="acName"></param>
        /// <returns></returns>
        public InstrumentAction GetActionByName(string acName)
        {
            // The whole list is scanned so that duplicate names are detected rather than silently
            // taking the first match.
            List<InstrumentAction> retVal = acs.Where(a => a.name == acName).ToList();
            if (!retVal.Any())
            {
                // A missing name yields a new notSet action and never null. Callers should check
                // ActionType to detect a miss.
                return new InstrumentAction(InstrumentAction.AcType.notSet);

            }
            // Duplicate names throw, so a profile must keep names unique even though the list
            // itself does not enforce this.
            if (retVal.Count > 1)
            {
                throw new System.InvalidOperationException("Should not have multiple InstrumentActions with the same name..");
            }
            return retVal.First();

        }
        /// <summary>
        /// Delivers the first action matching the supplied type, or else
        /// returns an empty InstrumentAction.
        /// </summary>
        /// <param name="acType"></param>
        /// <returns></returns>
        public InstrumentAction GetActionByType(InstrumentAction.AcType acType)
        {
            // The same duplicate check is applied to the action type, so a profile may hold at
            // most one action of each AcType that is looked up this way.
            List<InstrumentAction> retVal = acs.Where(a => a.ActionType == acType).ToList();
            if (!retVal.Any())
            {
                // A missing type also yields a notSet action. Searching for notSet itself
                // therefore cannot tell whether a stored notSet action exists.
                return new InstrumentAction(InstrumentAction.AcType.notSet);

            }
            if (retVal.Count > 1)
            {
                throw new System.InvalidOperationException("Should not have multiple InstrumentActions with the same name..");
            }
            return retVal.First();
        }
        /// <summary>
        /// Similar to GetActionByName, but different in that the return value is a bool
        /// when user needs to test for existence.
        /// </summary>
        /// <param name="acName"></param>
        /// <returns></returns>
        public bool HasActionByName(string acName)
        {
            // Unlike GetActionByName, this stops at the first match and never throws when names
            // are duplicated.
            foreach (InstrumentAction pp in acs)
            {
                if (pp.name == acName)
                {
                    return true;

                }
            }

            return false;
        }
        /// <summary>
        /// Protected constructor for deserialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ActionProfiles(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // If "acs" is missing or unreadable, the exception is swallowed and the empty list
                // from the field initializer is kept.
                acs = (List<InstrumentAction>)info.GetValue("acs", typeof(List<InstrumentAction>));

            }
            catch
            {
                //Initial serialization by design may result in serializing a partial DAQ.
            }
        }
        /// <summary>
        /// Implementation for ISerializable Interface
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("acs", acs);
        }
        /// <summary>
        /// Operator override for "==" method
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public static bool operator ==(ActionProfiles b1, ActionProfiles b2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(b1, b2))
                return true;

            // If one is null, but not both, return false.
            if (((object)b1 == null) || ((object)b2 == null))
                return false;

            // Return true if the fields match:
            return b1.Equals(b2);
        }//end operator==
        /// <summary>
        /// Operator override for "!=" method
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        public static bool operator !=(ActionProfiles b1, ActionProfiles b2)
        {
            if (b1 == b2)
                return false;
            else
                return true;
        }///end "!="
        /// <summary>
        /// Equal override for type matching
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types
            ActionProfiles o = obj as ActionProfiles;
            if (o == null) return false;

            // This is List.Equals, which compares references. Two profiles holding equal actions
            // in separate lists are therefore unequal unless they share the same list object.
            return (acs.Equals(o.acs));
        }//end equals

        public override int GetHashCode()
        {
            // The hash is taken from the list reference, which matches the reference comparison
            // made in Equals.
            return acs.GetHashCode();
        }
        /// <summary>
        /// Trace out current data over a log appender
        /// </summary>
        public void TraceOut()
        {
            logger.Debug("ActionProfiles:");
            foreach (InstrumentAction ac in acs)
            {
                ac.TraceOut();
            }

        }
        #endregion Public Methods
        #endregion
    }

}
