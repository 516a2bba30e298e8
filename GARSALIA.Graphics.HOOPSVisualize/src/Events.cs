/*
 * Event argument types: dropped file paths, new window width and height in unsigned pixels, a WPF
 * mouse event with its location, HPS modifier keys and action, and an update request with no data.
 * Each is filled in through public setters or fields by whoever raises the event.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    public class MyFileDropEventArgs : EventArgs
    {
        public string[] Files { set; get; }

        public MyFileDropEventArgs()
        {
            // Files starts as an empty array, so a handler can loop over it when nothing was
            // assigned.
            Files = new string[0];
        }
    }

    public class MyWindowSizeChangedEventArgs : EventArgs
    {
        public uint NewWidth { set; get; }
        public uint NewHeight { set; get; }

        public MyWindowSizeChangedEventArgs() { }
    }

    public class MyMouseEventArgs : EventArgs
    {
        public System.Windows.Input.MouseEventArgs EventArgs;
        public System.Windows.Point EventLoc;

        public HPS.ModifierKeys ModifierKeys;
        public HPS.MouseEvent.Action Action;

        public MyMouseEventArgs() { }
    }

    public class MyUpdateRequestEventArgs : EventArgs
    {
        public MyUpdateRequestEventArgs()
        {
        }
    }
}
