/*
 * Read-only payload carrying a newly generated facade and whether it came from deserialization;
 * both values are fixed at construction.
 */
using UI.Interfaces.Data;

namespace UI.Interfaces;

public class DidGenerateFacadePayload
{
	private IFacade _facade;
	private readonly bool _wasDeserialized;

	public DidGenerateFacadePayload(IFacade newlyGeneratedFacade, bool wasDeserialized)
	{
		_facade = newlyGeneratedFacade;
		_wasDeserialized = wasDeserialized;
	}

	public IFacade Facade
	{
		get => _facade;
	}
	public bool Deserialized => _wasDeserialized;
}
