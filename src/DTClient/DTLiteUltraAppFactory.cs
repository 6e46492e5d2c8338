using DotNetCommon;
using DotNetCommon.Interfaces;

namespace DTClient
{
    /// <summary>
    /// Gives the client's application object (DT10App.xaml).
    /// </summary>
    public class DTLiteUltraAppFactory : IAppFactory
    {
        public BaseApp CreateApp()
        {
            return new App();
        }
    }
}
