/*
 * Settings message for rendering: the layer filter, colours, callout font, display toggles, line
 * selection tolerance and theme. It is filled with defaults or copied from an IGraphicsSettings.
 * Four visibility flags are excluded from JSON and from copying, so they travel only as runtime
 * state.
 */
using System;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System.ComponentModel;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class GraphicsSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IGraphicsSettings
    {
        /// <summary>
        /// The filter is a bitwise OR of four layers, so all four pass by default.
        /// </summary>
        public GraphicLayer Filter { get; set; } = GraphicLayer.Programming | GraphicLayer.Simulation | GraphicLayer.Tooling | GraphicLayer.UI;
        /// <summary>
        /// The background defaults to RGB 30, 36, 38.
        /// </summary>
        public Color BackgroundColor { get; set; } = Color.FromRgb(30, 36, 38);
        public Color SelectionColor { get; set; } = Color.Blue;
        public Color CollidingColor { get; set; } = Color.Red;
        public Color AlignmentHighlightColor { get; set; } = Color.White;
        public Color PrimitiveColor { get; set; } = Color.Yellow;
        public Color CalloutColor { get; set; } = Color.RosyBrown;
        public Color CalloutFontColor { get; set; } = Color.White;
        public int CalloutFontSize { get; set; } = 30;

        /// <summary>
        /// The four JsonIgnore flags are never written or read as JSON, so a deserialized event
        /// always starts with them false.
        /// </summary>
        [JsonIgnore]
        public bool ShowMetrologyObjects { get; set; } = false;

        [JsonIgnore]
        public bool ShowCellObjects { get; set; } = false;

        [JsonIgnore]
        public bool ShowMachineObjects { get; set; } = false;

        [JsonIgnore]
        public bool ShowProgrammingObjects { get; set; } = false;
        public bool ShowAxisTriadControl { get; set; } = true;
        public bool ShowGrid { get; set; } = true;
        public bool VisualEffectsEnabled { get; set; }
        /// <summary>
        /// With DefaultValue and Populate together, Json.NET sets 10.0 when the property is missing
        /// from the JSON, not just when it is skipped on write.
        /// </summary>
        [DefaultValue(10.0)][JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public double LineSelectionCloseness { get; set; } = 10.0;
        public bool ShowDebuggingControl { get; set; } = false;
        public AppTheme AppTheme { get; set; }

        public GraphicsSettingsChangedEvent()
        {
        }

        /// <summary>
        /// This copies every property except the four JsonIgnore visibility flags, which keep their
        /// false defaults. A null settings argument throws.
        /// </summary>
        public GraphicsSettingsChangedEvent(IGraphicsSettings settings)
        {
            this.Filter = settings.Filter;
            BackgroundColor = settings.BackgroundColor;
            SelectionColor = settings.SelectionColor;
            CollidingColor = settings.CollidingColor;
            AlignmentHighlightColor = settings.AlignmentHighlightColor;
            PrimitiveColor = settings.PrimitiveColor;
            CalloutColor = settings.CalloutColor;
            CalloutFontColor = settings.CalloutFontColor;
            CalloutFontSize = settings.CalloutFontSize;
            VisualEffectsEnabled = settings.VisualEffectsEnabled;
            ShowAxisTriadControl = settings.ShowAxisTriadControl;
            ShowGrid = settings.ShowGrid;
            LineSelectionCloseness = settings.LineSelectionCloseness;
            ShowDebuggingControl = settings.ShowDebuggingControl;
            AppTheme = settings.AppTheme;
        }
    }
}
