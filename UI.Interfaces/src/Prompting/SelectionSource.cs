namespace UI.Interfaces.Prompting
{
    /// <summary>
    /// Where a selection (or hover) came from; prompts and the selection manager act on it.
    /// </summary>
    public enum SelectionSource
    {
        None,
        User,
        Manual,
        Tree,
        TreeView,
        GraphicsPane,
        HoopsUserAction,
        Software,
        SelectByPoint,
        View,
        Toy,
        Prompting,
        Drawing,
        DeselectAll,
        Commanded,
        Cad3D,
        Backplane,
        ActiveSelection
    }
}
