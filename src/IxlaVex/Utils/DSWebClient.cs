using DotNetWrapper.Utility;

namespace IxlaVex.Utils
{
    /// <summary>
    /// The setup's download client: the framework loader's (TLS, proxy, installer user agent).
    /// </summary>
    public class DSWebClient : FrameworkLoaderWebClient
    {
    }
}
