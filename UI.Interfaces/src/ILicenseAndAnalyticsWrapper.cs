namespace UI.Interfaces
{
	/// <summary>
	/// An interface that wraps all our licensing and analytics calls (for typing)
	/// </summary>
	public interface ILicenseAndAnalyticsWrapper
	{
		/// <summary>
		/// Gets the alignment analytics key.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		string GetAlignmentAnalyticsKey(string name);

		/// <summary>
		/// Gets the feature analytics key.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		string GetFeatureAnalyticsKey(string name);

		/// <summary>
		/// Gets the instrument analytics key.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		string GetInstrumentAnalyticsKey(string name);

		/// <summary>
		/// Determines whether [is feature licensed] [the specified feat].
		/// </summary>
		/// <param name="feat">The feat.</param>
		/// <returns></returns>
		bool IsFeatureLicensed(string feat);

		/// <summary>
		/// Determines whether [is demo license].
		/// </summary>
		/// <returns></returns>
		bool IsDemoLicense();

		/// <summary>
		/// Signals the exception.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <param name="description">The description.</param>
		void SignalException(string code, string description);

		/// <summary>
		/// Signals the instrument use.
		/// </summary>
		/// <param name="instCodeName">Name of the instrument code.</param>
		void SignalInstrumentUse(string instCodeName);

		/// <summary>
		/// Signals the instrument start.
		/// </summary>
		/// <param name="instCodeName">Name of the instrument code.</param>
		void SignalInstrumentStart(string instCodeName);

		/// <summary>
		/// Signals the instrument end.
		/// </summary>
		/// <param name="instCodeName">Name of the instrument code.</param>
		void SignalInstrumentEnd(string instCodeName);

		/// <summary>
		/// Signals the feature use.
		/// </summary>
		/// <param name="featName">Name of the feat.</param>
		void SignalFeatureUse(string featName);

		/// <summary>
		/// Signals the feature use asynchronous.
		/// </summary>
		/// <param name="featName">Name of the feat.</param>
		void SignalFeatureUseAsync(string featName);

		/// <summary>
		/// Signals the feature start.
		/// </summary>
		/// <param name="featName">Name of the feat.</param>
		void SignalFeatureStart(string featName);

		/// <summary>
		/// Signals the feature end.
		/// </summary>
		/// <param name="featName">Name of the feat.</param>
		void SignalFeatureEnd(string featName);
	}
}
