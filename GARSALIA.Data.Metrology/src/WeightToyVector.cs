/*
 * Adds a per-axis component weight vector, defaulting to (1,1,1), on top of the overall weight.
 * IsOne and IsZero combine the base check with the vector's own IsOne or IsZero.
 */
using System;
using System.Linq;
using System.Text;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class WeightToyVector : WeightToy
    {
        public NVector ComponentWeights
        {
            get => componentWeights;
            set => componentWeights = value;
        }

        /// <summary>
        /// The (1,1,1) default keeps each axis neutral unless component weights are supplied.
        /// </summary>
        private NVector componentWeights = new NVector(1.0, 1.0, 1.0);

        /// <summary>
        /// For serialization
        /// </summary>
        public WeightToyVector()
        {
        }

        public WeightToyVector(WeightToyVector source)
        {
            Set(source);
        }

        public WeightToyVector(double magWeight)
        {
            OverallWeight = magWeight;
        }

        public WeightToyVector(double magWeight, NVector compWeights)
        {
            OverallWeight = magWeight;
            // Stores MakeCopy of the argument rather than the argument itself; a null argument
            // leaves the field null.
            componentWeights = compWeights?.MakeCopy();
        }

        public override bool IsOne()
        {
            // Requires both the component vector and the overall weight to be neutral.
            return componentWeights.IsOne() && base.IsOne();
        }

        public override bool IsZero()
        {
            // A zero overall weight makes the whole weight zero whatever the components are.
            if (base.IsZero())
            {
                return true;
            }

            return componentWeights.IsZero();
        }

        public void Set(WeightToyVector source)
        {
            base.Set(source);
            // Takes MakeCopy of the source vector, keeping null as null.
            componentWeights = source.componentWeights?.MakeCopy();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append(base.ToString());
            // Appends the vector's own text form after the base overall-weight text.
            sb.Append($" Component Weights ({this.componentWeights}) ");
            return sb.ToString();
        }
    }
}
