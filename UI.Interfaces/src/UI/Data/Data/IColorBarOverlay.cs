using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GARSALIA.Data.Framework;
using GARSALIA.GraphicsPanes;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.Data.Data
{
/// <summary>
/// Defines the interface of the graphics pane with a color bar overlay
/// </summary>
public interface IColorBarOverlay : IRefreshable, IDisposable
{
	/// <summary>
	/// Hide or show the color bar depending on the isVisible flag
	/// </summary>
	/// <param name="colorSettingProviders">The toy that provides a default color depending on the state of a drawing item</param>
	/// <param name="isVisible"><c>true</c> when the color bar should be shown</param>
	/// <returns></returns>
	List<Toy> SetColorbarVis(List<Toy> colorSettingProviders, bool isVisible);

	/// <summary>
	/// Determines wether the color bar is visible for the color setting provider
	/// </summary>
	/// <param name="settingsProvider">Toy that might be providing colors</param>
	/// <returns><c>true</c> when there is an active color bar for the passed settings provider</returns>
	bool IsColorbarVisible(Toy settingsProvider);
}
}
