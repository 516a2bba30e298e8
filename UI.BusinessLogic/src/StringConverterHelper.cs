using System;
using UI.Localization;

namespace UI.BusinessLogic
{
    /// <summary>
    /// Offers common native string converter functionality for attached properties
    /// </summary>
    public static class StringConverterHelper
    {
        #region Measuremenet

        /// <summary>
        /// Returns a 'X m/d/y at x:m am/pm' string using the measurement time.
        /// </summary>
        public static string GetMeasurementTime(DateTime? dateTime)
        {
            // The format gets the whole DateTime for its date slot and the short time string for
            // its second slot.
            return dateTime.HasValue ? string.Format(Strings._0_M_d_yy__at__1_, dateTime, dateTime.Value.ToShortTimeString()) : "NoMeasurement";
        }

        #endregion Measuremenet
    }
}
