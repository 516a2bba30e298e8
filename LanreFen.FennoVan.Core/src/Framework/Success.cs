using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;

namespace LanreFen.FennoVan.Core.Framework
{
	/// <summary>
	/// This wrapper is especially useful as a return value that contains meaningful Error, which could reference
	/// service-addition and processing errors like Database Connection Errors, Temperature Errors, etc.
	/// 
	/// This class has been optimized for boolean success readings.  The returned object converts to Success automatically.
	/// </summary>
	/// <example>
	/// Method:
	///		return new Success(true, new Error());
	///		or return Error(error.code);
	///		or return...
	/// Pattern Matching on Success:
	///		if(!Success)
	///			return new Error()...
	/// </example>
	public class Success
	{
		private readonly bool _success;


		// default.  (We wouldn't want to automatically convert to Success = true)
		public Success()
		{
			// A default instance reads as failure, so an unset result never counts as success.
			_success = false;
		}

		/// <summary>
		/// Users may use this constructor when they conditionally want to return an error.
		/// </summary>
		public Success(bool value)
		{
			_success = value;
		}

		/// <summary>
		/// User's use this constructor when they want to return the success value along with a baked Error.
		/// </summary>
		/// <param name="value">Success or failure</param>
		/// <param name="error">Additional information, indicating what went wrong.</param>
		public Success(bool value, Error error)
		{
			_success = value;
			Error = error;
		}

		/// <summary>
		/// Users use this constructor when they are returning false.  Usually they cannot find another way.
		/// </summary>
		public Success(Error message)
		{
			_success = false;
			Error = message;
		}

		
		// can be null
		public Error Error { get; set; }


		// This allows us to do things such as if(success) { ... }
		public static implicit operator bool(Success o)
		{
			// A null Success throws NullReferenceException here instead of converting to false.
			return o._success;
		}


		/// <summary>
		/// This class can't be easily used with services where type conversion is assumed, such as MSMQ
		/// or object deserialization (not that Success type objects are deserialized).
		/// 
		/// This implicit operator provides for a simple return type, such as 'return true;', however
		/// no Error information is associated with the returned class and the user must specially
		/// handle Success checking instead of object based Error checking.
		/// </summary>
		public static implicit operator Success(bool success)
		{
			// Carries no Error, so a false made this way has Error set to null.
			return new Success(success);
		}

		/// <summary>
		/// Equivalent to return Error(code);
		/// </summary>
		public static implicit operator Success(Error error)
		{
			// An Error converts to a failed result holding that Error.
			return new Success(error);
		}
	}
}
