namespace FileTransfer
{
    /// <summary>What a paired device may do: browse this computer's files or transfer them.</summary>
    public enum eAccessLevel
    {
        Deny,
        Prompt,
        Allow
    }

    /// <summary>The kind of device a backup task or transfer comes from.</summary>
    public enum NetDeviceType
    {
        Android,
        IOS,
        MAC,
        PC
    }

    /// <summary>Error codes the bus service reports for transfers and backup tasks.</summary>
    public enum DTError
    {
        Success = 0,
        Unknown = 1,
        ConnectionFailed = 2,
        DeviceNotFound = 3,
        AccessDenied = 4,
        NotEnoughSpace = 5,
        FileNotFound = 6,
        Cancelled = 7
    }
}
