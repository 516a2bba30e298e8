namespace UI.Interfaces.Reports
{
    /// <summary>
    /// The kind of a drawing annotation; DrawingAnnotation.AnnotationType stores it as an int
    /// (an image annotation is 4), and old project files name it UI.Data.ToyViewModels.Drawings.AnnotationType.
    /// </summary>
    public enum AnnotationType
    {
        TextBox,
        Ellipse,
        Rectangle,
        Line,
        Image,
        ContentRegion,

        /// <summary>The text box annotation (DrawingAnnotationToyViewModel and the drawing window say Text).</summary>
        Text = TextBox,

        /// <summary>The content region a new page template is given (AddDrawingCommand).</summary>
        placeholder = ContentRegion
    }
}
