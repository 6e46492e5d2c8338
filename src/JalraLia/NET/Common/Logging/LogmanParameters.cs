/*
 * Per-listener settings bound to LogmanControl, which builds one listener from each entry's Name
 * and GUID.
 */
using System.Collections.ObjectModel;
namespace JalraLia.NET.Common.Logging
{
	public class LogmanListenerParameter
	{
		public string Name { get; set;}
		
		public string GUID { get; set;}
		
		public bool IsBootLogging { get; set; }
	}

	public class LogmanListenerParameterCollection : ObservableCollection<LogmanListenerParameter>
	{

	}
}
