/*
 * Adds separate linear and angular weights, both defaulting to 1, on top of the overall weight.
 * IsOne requires all three weights to equal 1, while IsZero holds if the overall weight is zero or
 * if both component weights are zero.
 */
using System;
using System.Linq;
using System.Text;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class WeightToyLinearAngular : WeightToy
    {
        public double LinearWeight
        {
            get => linearWeight;
            set => linearWeight = value;
        }

        public double AngularWeight
        {
            get => angularWeight;
            set => angularWeight = value;
        }

        /// <summary>
        /// Both default to 1, so constructors that omit them leave the components neutral.
        /// </summary>
        private double linearWeight = 1.0;
        private double angularWeight = 1.0;

        /// <summary>
        /// For serialization
        /// </summary>
        public WeightToyLinearAngular()
        {
        }

        public WeightToyLinearAngular(WeightToyLinearAngular source)
        {
            Set(source);
        }

        /// <summary>
        /// Sets only the overall weight; linear and angular stay at 1.
        /// </summary>
        public WeightToyLinearAngular(double magWeight)
        {
            OverallWeight = magWeight;
        }

        public WeightToyLinearAngular(double magWeight, double linWeight, double angWeight)
        {
            OverallWeight = magWeight;
            LinearWeight = linWeight;
            AngularWeight = angWeight;
        }

        public override bool IsOne()
        {
            // Exact equality on all three; any one weight away from 1 makes this false.
            return linearWeight == 1.0 && angularWeight == 1.0 && base.IsOne();
        }

        public override bool IsZero()
        {
            // A zero overall weight wins regardless of the components.
            if (base.IsZero())
            {
                return true;
            }

            // For overall 2, linear 0, angular 0 this returns true; if either component is
            // non-zero, it returns false.
            return LinearWeight == 0.0 && AngularWeight == 0.0;
        }

        public void Set(WeightToyLinearAngular source)

        {
            // Copies the overall weight first through the base Set, then both component weights.
            base.Set(source);
            LinearWeight = source.LinearWeight;
            AngularWeight = source.AngularWeight;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            // For weights 1, 2, 3 the result is "Overall Weight: 1 Linear Weight 2, Angular Weight
            // 3".
            sb.Append(base.ToString());
            sb.Append($" Linear Weight {LinearWeight}, Angular Weight {AngularWeight}");
            return sb.ToString();
        }
    }
}
