namespace DotNetCommon.Interfaces
{
    /// <summary>
    /// Creates the program's own application object.
    /// </summary>
    public interface IAppFactory
    {
        BaseApp CreateApp();
    }

    /// <summary>
    /// Creates the program's main window.
    /// </summary>
    public interface IMainWindowFactory
    {
        BaseMainWindow CreateMainWindow();
    }
}
