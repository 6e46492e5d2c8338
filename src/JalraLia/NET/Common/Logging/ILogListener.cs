namespace JalraLia.NET.Common.Logging
{
	/// <summary>
	/// A trace session that records a provider's events to a file.
	/// </summary>
	public interface ILogListener
	{
	}
}
