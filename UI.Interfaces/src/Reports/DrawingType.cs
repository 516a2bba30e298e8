namespace UI.Interfaces.Reports;

/// <summary>Kind of drawing (report page, title page, template, figure ...) in the drawing editor.</summary>
public enum DrawingType
{
	Drawing,
	Figure,
	PageTemplate,
	PageLayout,
	TitlePage,
	TitlePageTemplate,
	Template,
	DefaultPage,
	DefaultTitlePage,
	Title,
	Standard,
	Custom,
	Chart,
	Checking,
	AsBuilt,
	ColorBar,
	CrossSection,
	Editable,
	GraphicsItem,
	ThreeD
}
