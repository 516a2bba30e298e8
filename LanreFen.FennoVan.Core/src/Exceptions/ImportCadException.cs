using System;

namespace LanreFen.FennoVan.Core.Exceptions
{
	/// <summary>
	/// Represents errors that occur during CAD import.
	/// </summary>
	public class ImportCadException : Exception
	{
		/// <summary>
		/// The message goes to Exception.Message; the file name is kept separately.
		/// </summary>
		public ImportCadException(string filename, string message) : base(message)
		{
			Filename = filename;
		}

		/// <summary>
		/// Gets the name of the file that caused the error.
		/// </summary>
		public string Filename { get; }
	}
}
