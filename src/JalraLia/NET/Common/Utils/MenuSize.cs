namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Size of the client's side menu, stored as its number under Config\MenuSize (default 3,
    /// Adaptive).
    /// </summary>
    public enum MenuSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,
        Adaptive = 3
    }
}
