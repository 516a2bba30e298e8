/*
 * Holds the active selection tool mode and flags enabling polygon-lasso, translate and rotate
 * selection.
 */
using System;

namespace UI.Interfaces;

/// <summary>
/// Numeric values are explicit, so reordering members leaves them unchanged.
/// </summary>
public enum SelectionToolMode
{
	SelectionTool = 0,
	PolyLassoTool = 2,
	TranslateTool = 4,
	RotateTool = 6
}

public interface IToolsViewModel : IDisposable
{
	SelectionToolMode SelectMode
	{
		get; set;
	}
	bool CanPolySelect
	{
		get; set;
	}
	bool CanTranslateSelect
	{
		get; set;
	}
	bool CanRotateSelect
	{
		get;set;
	}
}
