/*
 * Carries the facade produced by loading a file together with the description of that load's
 * result.
 */
namespace UI.Interfaces.Data
{
    public class LoadFileResult
    {
	    private LoadFileDescription _result;
	    public IFacade LoadedFacade { get; set; }
		public LoadFileDescription Result
	    {
		    get
		    {
			    return _result;
		    }
		    set
		    {
			    _result = value;
		    }
	    }
	
    }
}
