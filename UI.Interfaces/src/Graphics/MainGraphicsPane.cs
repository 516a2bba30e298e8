/*
 * Wraps a factory delegate, so each read of GraphicsPane invokes it afresh instead of caching a
 * pane. Disposing drops the delegate once, and later Dispose calls do nothing.
 */
using System;
using GARSALIA.GraphicsPanes;

namespace UI.Interfaces.Graphics
{
public class MainGraphicsPane : IMainGraphicsPane, IDisposable
{
	private Func<IGraphicsPane> _graphicsPane;

	/// <summary>
	/// Must not be read after Dispose, since the delegate is null by then and invoking it throws.
	/// </summary>
	public IGraphicsPane GraphicsPane => _graphicsPane.Invoke();

	public MainGraphicsPane(Func<IGraphicsPane> pane)
	{
		_graphicsPane = pane;
	}

	#region IDisposable Support
	private bool disposedValue = false;                     //To detect redundant calls

	private void Dispose(bool disposing)
	{
		if (!disposedValue)
		{
			if (disposing)
			{
				_graphicsPane = null;
			}

			disposedValue = true;
		}
	}
	public void Dispose()
	{
		Dispose(true);
	}
	#endregion
}
}
