/*
 * Declares a serializable model-data type that adds nothing to InstrumentModelData.
 */
namespace GARSALIA.Instruments
{
    using System;
    using Core;
    using Logging;

    /// <summary>
    /// SerializableAttribute is not inherited, so this subclass must declare its own.
    /// </summary>
    [Serializable]
    public class CADInstrumentModelData: InstrumentModelData
    {
    }
}
