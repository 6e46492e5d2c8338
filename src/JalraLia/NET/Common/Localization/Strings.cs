namespace JalraLia.NET.Common.Localization
{
    public static class Strings
    {
        /// <summary>Named strings; the language file keys them by these names.</summary>
        public enum StringId
        {
            UM_DO_NOT_REMIND_CB
        }
    }
}
