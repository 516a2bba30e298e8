using System;
using GARSALIA.Core;


namespace GARSALIA.Instruments
{
    /// <summary>
    /// Whatever the list file parser builds is stored through this type, including the NBX and CAD
    /// subclasses.
    /// </summary>
    [Serializable()]
    public class InstrumentModelData
    {
        /// <summary>
        /// Contains the file path relative to the model knowledge directory.
        /// </summary>
        public string ModelFile { get; set; }//model section path plus filename

        /// <summary>
        /// The parser fills this from the first transform line of each datum, as "x y z rX rY rZ".
        /// </summary>
        public NTransform ShiftTransform { get; set; }

        /// <summary>
        /// The parser fills this from the second transform line of each datum.
        /// </summary>
        public NTransform InitialTransform { get; set; }

        /// <summary>
        /// This holds the last line of each datum block exactly as read and is not parsed further.
        /// </summary>
        public string JointVarLine { get; set; }


        public InstrumentModelData()
        {
            ShiftTransform = new NTransform();

            InitialTransform = new NTransform();

        }//end construction
    }
}
