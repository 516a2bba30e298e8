/*
 * Carries a changed property's name and its new value as event data.
 */
using System;

namespace LanreFen.A2M.API
{
    public class PropertyChangedEventArgs : EventArgs
    {
        public string PropertyName { get; set; }
        public object NewValue { get; set; }
    }
}
