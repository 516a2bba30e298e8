/*
 * Holds a rigid transform for scripts, built from three translation values and three rotation
 * values. C# code gets it back through GetNTransform.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "NTransform Data Object.")]
    public class IN_Transform : ScriptableObject
    {
        /// <summary>
        /// With this constructor Transform stays null, because nothing else in the class assigns
        /// it.
        /// </summary>
        public IN_Transform()
        {
        }

        public IN_Transform(double x, double y, double z, double rx, double ry, double rz)
        {
            Transform = new NTransform();
            Transform.SetTranslation(new NVector(x, y, z));
            Transform.SetRotation(new NAngleVector(rx, ry, rz));
        }

        public NTransform GetNTransform()
        {
            return Transform;        
        }

        private NTransform Transform { get; set; }
    }
}
