/*
 * Takes a snapshot of the main graphic settings so scripts can inspect and edit them as plain
 * properties. The constructor calls LoadDefaults, which copies each flag and mode from
 * Facade.MainGraphicSettings into auto-properties and keeps a reference to that settings object in
 * GraphicSettings. The booleans and modes are copies. Editing them here does not change the main
 * settings on its own, and later changes there do not show up here.
 */
using GARSALIA.Graphics;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using UI.Interfaces.Graphics;
using System;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Graphic Settings Data Object.")]
    public class IN_GraphicSettings : ScriptableObject
    {
        public IN_GraphicSettings()
        {
            LoadDefaults();
        }

        [Input("The Graphic Settings that will be updated")]
        public IGraphicSettings GraphicSettings { get; set; }

        [Input("Enable Eye Dome Lighting in Graphics")]
        public bool EyeDomeLighting { get; set; }

        [Input("Show Instrument Probes in Graphics")]
        public bool ShowProbes { get; set; }

        [Input("Show Frames per Second (FPS) Meter in Graphics")]
        public bool ShowFpsMeter { get; set; }

        [Input("Enable Auto-Arrange Callout Mode")]
        public bool AutoArrangeCallouts { get; set; }

        [Input("Show or Hide Callouts")]
        public bool ShowCallouts { get; set; }

        [Input("Draw Normals in Graphics")]
        public bool DrawNormals { get; set; }

        [Input("Draw Point Labels in Graphics")]
        public bool DrawPointLabels { get; set; }

        [Input("Set Camera View Relative to Working Frame")]
        public bool RelativeToWorkingFrame { get; set; }

        [Input("Show XYZ Navigation Triad in Graphics")]
        public bool TriadVisible { get; set; }

        [Input("The current Graphic Dislay Mode")]
        public DisplayMode GraphicDisplayMode { get; set; }

        [Input("The current Graphic Projection Mode")]
        public Projection GraphicProjectionMode { get; set; }

        /// <summary>
        /// When no main settings exist the method returns early. GraphicSettings then stays null,
        /// every flag is false and both modes hold their enum default.
        /// </summary>
        private void LoadDefaults()
        {
            if (Facade.MainGraphicSettings == null)
            {
                return;
            }

            GraphicSettings = Facade.MainGraphicSettings;
            EyeDomeLighting = Facade.MainGraphicSettings.EyeDomeLightingEnabled;
            ShowProbes = Facade.MainGraphicSettings.ShowProbes;
            ShowFpsMeter = Facade.MainGraphicSettings.ShowFpsMeter;
            AutoArrangeCallouts = Facade.MainGraphicSettings.AutoArrangeCallouts;
            ShowCallouts = Facade.MainGraphicSettings.ShowCallouts;
            DrawNormals = Facade.MainGraphicSettings.DrawNormals;
            DrawPointLabels = Facade.MainGraphicSettings.DrawPointLabels;
            RelativeToWorkingFrame = Facade.MainGraphicSettings.RelativeToWorkingFrame;
            // The names differ here. TriadVisible is filled from ShowAxisTriad, just as
            // EyeDomeLighting above is filled from EyeDomeLightingEnabled.
            TriadVisible = Facade.MainGraphicSettings.ShowAxisTriad;
            GraphicDisplayMode = Facade.MainGraphicSettings.DisplayMode;
            GraphicProjectionMode = Facade.MainGraphicSettings.ProjectionMode;
        }
    }
}
