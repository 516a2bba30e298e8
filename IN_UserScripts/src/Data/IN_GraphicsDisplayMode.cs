/*
 * Holds one display mode choice for scripts, as one of the five values of a nested enum. Scripts
 * can set it through the GraphicsMode property or call the parameterless method for a mode, which
 * only assigns that value. Nothing in this class reads or applies the choice.
 */
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using System;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Display Modes Data Object.")]
    public class IN_GraphicsDisplayMode : ScriptableObject
    {
        IN_GraphicsDisplayModeType graphicsMode;

        public enum IN_GraphicsDisplayModeType
        {
            Wireframe,
            Technical,
            Pen,
            Artistic,
            ShadedWithEdges
        }

        /// <summary>
        /// A new instance starts in Wireframe. Wireframe is also the first enum member, so the
        /// field would hold that value even without this call.
        /// </summary>
        public IN_GraphicsDisplayMode()
        {
            Wireframe();
        }
        /// <summary>
        /// The value is stored as given, with no check against the five named members.
        /// </summary>
        public IN_GraphicsDisplayMode(IN_GraphicsDisplayModeType newValue)
        {
            graphicsMode = newValue;
        }

        [Input("Display Graphics Mode")]
        public IN_GraphicsDisplayModeType GraphicsMode
        {
            get { return graphicsMode; }
            set { graphicsMode = value; }
        }

        [ScriptableMethod("Set Mode to Wireframe")]
        public void Wireframe()
        {
            GraphicsMode = IN_GraphicsDisplayModeType.Wireframe;
        }

        [ScriptableMethod("Set Mode to Technical")]
        public void Technical()
        {
            GraphicsMode = IN_GraphicsDisplayModeType.Technical;
        }
        
        [ScriptableMethod("Set Mode to Pen")]
        public void Pen()
        {
            GraphicsMode = IN_GraphicsDisplayModeType.Pen;
        }
        
        [ScriptableMethod("Set Mode to Artistic")]
        public void Artistic()
        {
            GraphicsMode = IN_GraphicsDisplayModeType.Artistic;
        }

        [ScriptableMethod("Set Mode to ShadedWithEdges")]
        public void ShadedWithEdges()
        {
            GraphicsMode = IN_GraphicsDisplayModeType.ShadedWithEdges;
        }
    }
}
