namespace JalraLia.NET.Common.Localization
{
    /// <summary>A language file in the Languages folder: its display name, LCID and path.</summary>
    public class Language
    {
        public string Name { get; set; }
        public int LCID { get; set; }
        public string FilePath { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
