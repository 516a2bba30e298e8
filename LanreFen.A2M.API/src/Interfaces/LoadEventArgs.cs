using System;

namespace LanreFen.A2M.API.Interfaces
{
    /// <summary>
    /// Args for <see cref="IMetrologyComponent.OnLoad"/>: the file the host loads.
    /// </summary>
    public class LoadEventArgs : EventArgs
    {
        public string Filename { get; set; }
    }

    /// <summary>
    /// Args for <see cref="IMetrologyComponent.OnSave"/>: the file the host saves.
    /// </summary>
    public class SaveEventArgs : EventArgs
    {
        public string Filename { get; set; }
    }
}
