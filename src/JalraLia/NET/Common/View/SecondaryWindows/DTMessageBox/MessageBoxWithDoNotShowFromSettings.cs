namespace JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox
{
    /// <summary>
    /// Holds the user preferences for the message boxes whose "do not remind" flag lives there
    /// instead of the registry. The client sets it at start-up; none of the sources shows such a box.
    /// </summary>
    public static class MessageBoxWithDoNotShowFromSettings
    {
        /// <summary>The preferences object holding the flags; set once at start-up.</summary>
        public static object Preferences { get; set; }
    }
}
