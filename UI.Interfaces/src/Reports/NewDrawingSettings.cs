/*
 * Settings for creating a drawing: its type, quick flag and name.
 */
namespace UI.Interfaces.Reports;

public class NewDrawingSettings
{
	public DrawingType DrawingType
	{
		get; set;
	}

	public bool QuickDrawing
	{
		get; set;
	}

	public string NewDrawingName
	{
		get;set;
	}
}
