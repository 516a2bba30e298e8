/*
 * Pairs a double value with a DateTime; it has no behaviour of its own.
 */
using System;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class UpdateSample
    {
        public double Value { get; set; }

        public DateTime ValueTime { get; set; }
    }
}
