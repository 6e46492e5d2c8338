namespace DTEngine
{
    public static class DTVersion
    {
        public const string COMPANY_NAME = "JalraLia Limited";
        public const string COMPANY_FOLDER = "JalraLia";


        // Version Information --------------------
        public const string PRODUCT_NAME = "DAEMON Tools Lite";
        public const string PRODUCT_NAME_DRIVER = "DAEMON Tools";
        public const string PRODUCT_ID = "DTLite";

        // VERSION
        public const int VERSION_MAJOR = 12;
        public const int VERSION_MINOR = 3;
        public const int VERSION_RELEASE = 0;
        public const int VERSION_BUILD = 2291;

        /// <summary>
        /// Kept as a separate literal, so it must be updated by hand with the four VERSION_ numbers
        /// above: 12, 3, 0 and 2291 joined with dots give this string.
        /// </summary>
        public const string VERSION_STRING = "12.3.0.2291";
        public const int VERSION_RELEASE_DRIVER = 0;
        public const int VERSION_DSBUSSERVICE = 1;
        public const string TOOLBAR_VERSION_STRING = "1.1.9";

        public const int DTNET_ACTIVATION = 1;

        public const string STR_COPYRIGHT = "© 2007-2025 JalraLia Limited.";
        public const int CHECK_SIGN_CS = 0;
        public const string SIGN_HASH = "";
        public const string JALRALIA_ALLOWED_CERTIFICATE_SUBJECT = "MELTENEX JalraLia, SIA";
        public const string JALRALIA_ALLOWED_CERTIFICATE_HASH = "195a8b2353093fde6c912c299581fe78a12deef5";
        public const string LANG_FOLDER = "Lang\\";


        //SPTD tool versions
        public const int SPTD_MAJOR_VERSION = 1;
        public const int SPTD_MINOR_VERSION = 90;

        public const int SPTD_NEW_MAJOR_VERSION = 2;
        public const int SPTD_NEW_MINOR_VERSION = 13;

        public const int DTLITE = 1;
        
        public const string PARTNER_PROGRAM_LINK_PARAMETER_NAME = "";

        /// <summary>
        /// With the name empty, this and the next constant both fold to an empty string at compile
        /// time; with a name such as ref, this gives ?ref=1 and the next gives ?ref=.
        /// </summary>
        public const string PARTNER_PROGRAM_LINK_PARAMETER  = PARTNER_PROGRAM_LINK_PARAMETER_NAME != "" ? "?" + PARTNER_PROGRAM_LINK_PARAMETER_NAME + "=1" : "";
        public const string PARTNER_PROGRAM_LINK_PARAMETER_FIRST = PARTNER_PROGRAM_LINK_PARAMETER_NAME != "" ? "?" + PARTNER_PROGRAM_LINK_PARAMETER_NAME + "=" : "";
        public const string PARTNER_PROGRAM_LINK_PARAMETER_NEXT = PARTNER_PROGRAM_LINK_PARAMETER_NAME;

        public const int PARTNER_BRIVERIA_BUILD = 0;

    }
}
