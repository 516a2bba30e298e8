namespace UI.Interfaces.UI
{
    /// <summary>
    /// A keyboard key, for code that must not depend on WPF. The numbers are those of
    /// System.Windows.Input.Key, so a WPF key converts by a cast.
    /// </summary>
    public enum Key
    {
        None = 0,
        Back = 2,
        Return = 6,
        Enter = 6,
        Escape = 13,
        Space = 18,
        Left = 23,
        Up = 24,
        Right = 25,
        Down = 26,
        Delete = 32,
        D7 = 41,
        A = 44,
        C = 46,
        F = 49,
        N = 57,
        O = 58,
        U = 64,
        V = 65,
        W = 66,
        X = 67,
        Y = 68,
        Z = 69,
        Add = 85,
        Subtract = 87,
        F2 = 91,
        F10 = 99,
        F12 = 101,
        LeftCtrl = 118,
        RightCtrl = 119,
        LeftAlt = 120,
        RightAlt = 121,
        OemPlus = 141,
        OemMinus = 143,
        System = 156,
        DeadCharProcessed = 172
    }
}
