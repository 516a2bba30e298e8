/*
 * Records whether a button-style action parameter is pressed. Besides the base state it carries
 * one flag, bIsPressed. SetPressed, SetEqualTo and the restore constructor write it, while Equals,
 * GetObjectData and TraceOut read it. Saved objects store it under the key "bIsPressed".
 */
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    public class ActionParamButton : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        /// <summary>
        /// A new button starts false. A restored one also stays false when the stream lacks
        /// "bIsPressed", because field initializers run in the restore constructor too.
        /// </summary>
        public bool bIsPressed = false;

        public ActionParamButton(string _name) : base(_name)
        {
            
        }        

        public ActionParamButton(ActionParamButton source) : base(source)
        {
            bIsPressed = source.bIsPressed;
            this.SetEqualTo(source);
        }

        /// <summary>
        /// Does nothing when input is not an ActionParamButton, so the base state is left untouched
        /// as well.
        /// </summary>
        public override void SetEqualTo(InstrumentActionParameter input)
        //If the types are the same we always want to reset the below listed data
        {
            ActionParamButton source = input as ActionParamButton;
            if (source == null)
                return;

            base.SetEqualTo(input);
            bIsPressed = source.bIsPressed;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var source = obj as ActionParamButton;
            if (source == null)
                return false;

            return bIsPressed == source.bIsPressed;
        }

        /// <summary>
        /// Only the base state feeds the hash, so a pressed and an unpressed button with equal base
        /// state share a hash, and Equals separates them.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Any value is accepted and the result is always true.
        /// </summary>
        public bool SetPressed(bool _value)
        {
            bIsPressed = _value;
            return true;
        }

        #region ISerializable Member Functions
        /// <summary>
        /// A stream written without the key makes GetValue throw, and the catch then leaves
        /// bIsPressed at its initializer value of false.
        /// </summary>
        protected ActionParamButton(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                bIsPressed = (bool)info.GetValue("bIsPressed", typeof(bool));
            }
            catch {
                // File is an older version, just use defaults
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("bIsPressed", bIsPressed);
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("IsPressed: " + bIsPressed);
        }
    }
}
