/*
 * Holds a graphics projection choice for scripts, either Ortho or Perspective. Scripts can set it
 * through the ProjectionMode property or by calling the Orthographic or Perspective method.
 */
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using System;
namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Graphics Projection Modes Data Object.")]
    public class IN_GraphicsProjectionMode : ScriptableObject
    {
        IN_GraphicsProjectionModeType projectionMode;
        public enum IN_GraphicsProjectionModeType
        {
            Ortho,
            Perspective
        }
   
        /// <summary>
        /// Defaults to Ortho. The method name Orthographic maps to the enum member Ortho, which is
        /// the enum's zero value, so the field would start there anyway.
        /// </summary>
        public IN_GraphicsProjectionMode()
        {
            Orthographic();
        }
        public IN_GraphicsProjectionMode(IN_GraphicsProjectionModeType newValue)
        {
            projectionMode = newValue;
        }

        [Input("Display Graphics Projection Mode")]
        public IN_GraphicsProjectionModeType ProjectionMode
        {
            get { return projectionMode; }
            set { projectionMode = value; }
        }

        [ScriptableMethod("Set Mode to Orthographic")]
        public void Orthographic()
        {
            ProjectionMode = IN_GraphicsProjectionModeType.Ortho;
        }

        [ScriptableMethod("Set Mode to Perspective")]
        public void Perspective()
        {
            ProjectionMode = IN_GraphicsProjectionModeType.Perspective;
        }
    }
}
