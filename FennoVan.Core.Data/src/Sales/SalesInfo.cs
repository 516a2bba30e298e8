using System;

namespace FennoVan.Core.Data.Sales
{
    /// <summary>
    ///     This class is used to hold price related information, such as the cost of a machine.
    /// </summary>
    [Serializable]
    public class SalesInfo
    {
        /// <summary>
        ///     Gets or sets a value indicating the cost of the Machine.
        /// </summary>
        public double Cost { get; set; }
    }
}
