using System;

namespace GARSALIA.Instruments
{
    [Serializable]
    public class ProgrammableButton // class to hold a button and type to associated with a function
    {
        /// <summary>
        /// The values are stored as ints in hitType, so shortClick is 0, longHold is 1 and dblClick
        /// is 2.
        /// </summary>
        public enum eButtonHitType
        {
            shortClick, longHold, dblClick
        }
        
        public int buttonNum; // button ID associated with a function
        private int _hitType;
        public int hitType // type of a button associated with a function
        {
            get{ return _hitType; }
            // An undefined value falls back to shortClick, so hitType always holds 0, 1 or 2; for
            // example setting 7 stores 0.
            set
            {
                _hitType = (int)eButtonHitType.shortClick;
                if (Enum.IsDefined(typeof(eButtonHitType), value)) { _hitType = value; }
            }
        }

        // default constructor
        public ProgrammableButton() 
        {
            hitType = (int)eButtonHitType.shortClick;
            buttonNum = 0;
        }
        // contructor takes a button ID number and type of a button
        public ProgrammableButton(int num, int type)
        {
            buttonNum = num;
            hitType = type;            
        }

        // comparison operator verifies if  button operator modifications are set properly
        public static bool operator == (ProgrammableButton a, ProgrammableButton b)
        {
            // Checking references first also makes null == null true.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
                        
            // Equality is by value on button number and hit type, matching Equals and GetHashCode
            // so dictionary and Contains lookups agree.
            if (a.buttonNum == b.buttonNum && a.hitType == b.hitType)
                return true;
            return false;
        }

        // inequality operator
        public static bool operator !=(ProgrammableButton a, ProgrammableButton b)
        {
            return !(a == b);
        }

        // override to verify if button number and hit type are setup properly
        public override bool Equals(System.Object obj)
        {
            ProgrammableButton iConvToTargType = obj as ProgrammableButton;
            if (iConvToTargType == null)
                return false;
            
            if ((this.buttonNum == iConvToTargType.buttonNum) && (this.hitType == iConvToTargType.hitType))
                return true;
            return false;
        }

        // function to get an instance of button number and type to have a particular hash value
        public override int GetHashCode()
        {
            // The hash comes from a joined string of both fields, so equal buttons always hash
            // alike; for example 3 and 1 hash the text "3☺1".
            return string.Format("{0}☺{1}", this.buttonNum, this.hitType).GetHashCode();
        }
    }
}
