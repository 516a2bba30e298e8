using System;
using LanreFen.FennoVan.Core.Data.Motion;

namespace FennoVan.Core.Data.Programs.Motions
{
    /// <summary>
    ///     This class contains all the parameters to be used when creating a <see cref="JointMotion" />
    /// </summary>
    [Serializable]
    public class JointMotionParameters : IJointMotionParameters
    {
        /// <summary>
        ///     Gets or sets the acceleration percentage this <see cref="JointMotion" /> should be executed at.
        /// </summary>
        public double AccelerationPercentage { get; set; } = 1;

        /// <summary>
        ///     Gets or sets the velocity percentage this <see cref="JointMotion" /> will be executed at.
        /// </summary>
        public double VelocityPercentage { get; set; } = 1;

        /// <summary>
        ///     Gets or sets the approximation value. If the approximation value is 0, the robot will try to reach the target even if it has to decelerate to a stop afterwards. If the
        ///     distance to the target is smaller then the approximation value, the task will be done even if the target is not reached yet.
        /// </summary>
        public double Approximation { get; set; }

        /// <summary>
        ///     Creates a new instance of this class with a percentage velocity.
        /// </summary>
        /// <param name="percentage">The speed of this <see cref="JointMotion" /> at.</param>
        public JointMotionParameters(double percentage)
        {
            // A single percentage sets both acceleration and velocity. For example, 0.5 gives 50 %
            // for each, and Approximation stays at 0.
            AccelerationPercentage = percentage;
            // Without this constructor both percentages keep their defaults of 1.
            VelocityPercentage = percentage;
        }

        /// <summary>
        ///     Creates a new instance of this class with the default values.
        /// </summary>
        public JointMotionParameters()
        {
        }

        /// <summary>
        ///     Clones this <see cref="JointMotionParameters" />
        /// </summary>
        /// <returns>A new instance of <see cref="JointMotionParameters" /> with the same properties.</returns>
        public IJointMotionParameters Clone() => new JointMotionParameters
                                                 {
                                                     AccelerationPercentage = AccelerationPercentage,
                                                     VelocityPercentage = VelocityPercentage,
                                                     Approximation = Approximation
                                                 };
    }
}
