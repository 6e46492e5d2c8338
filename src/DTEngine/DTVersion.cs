namespace DTEngine
{
	// DAEMON Tools SDK Version
	public static class DTVersion
	{
		public const string COMPANY_NAME		 = "JalraLia FZE LLC"                   ;
		public const string COMPANY_FOLDER		 = "JalraLia"                           ;

		public const string PRODUCT_NAME         = "DAEMON Tools Lite"                   ;
		public const string PRODUCT_NAME_DRIVER  = "DAEMON Tools"                        ;
		public const string PRODUCT_ID           = "DTLite"                              ;

		/// <summary>
		/// The four version parts and `VERSION_STRING` are kept separately. Editing one means
		/// editing the other by hand: 12, 2, 0 and 2240 give "12.2.0.2240".
		/// </summary>
		public const int    VERSION_MAJOR        = 12                                    ;
		public const int    VERSION_MINOR        = 2                                     ;
		public const int    VERSION_RELEASE      = 0                                     ;
		public const int    VERSION_BUILD        = 2240                                  ;
		/// <summary>
		/// This is a literal, not a string built from the numbers above, so nothing keeps the two
		/// in step.
		/// </summary>
		public const string VERSION_STRING       = "12.2.0.2240"                         ;

		public const int    VERSION_RELEASE_DRIVER = 0                                ;
		public const int    VERSION_DSBUSSERVICE = 1                                  ;
		public const string TOOLBAR_VERSION_STRING = "1.1.9"                              ;

		public const int    DTNET_ACTIVATION     = 1                                     ;

		/// <summary>
		/// This concatenation of constants is itself constant, so it is resolved at compile time.
		/// </summary>
		public const string STR_COPYRIGHT        = "© 2007-2024 "+COMPANY_NAME+"."       ;
		public const int    CHECK_SIGN_CS        = (0)                                   ;
		public const string SIGN_HASH            = ""                                    ;

		public const string JALRALIA_ALLOWED_CERTIFICATE_SUBJECT = "AVB JalraLia, SIA";
		/// <summary>
		/// This value pairs with the subject on the line above. It is kept as lowercase hexadecimal
		/// with no separators.
		/// </summary>
		public const string JALRALIA_ALLOWED_CERTIFICATE_HASH = "195a8b2353093fde6c912c299581fe78a12deef5";

		/// <summary>
		/// The folder ends in a backslash, so a file name can be appended directly with no
		/// separator.
		/// </summary>
		public const string LANG_FOLDER          = "Lang\\"                              ;

		public const int    SPTD_MAJOR_VERSION   = 1                                     ;
		public const int    SPTD_MINOR_VERSION   = 90                                    ;

		/// <summary>
		/// Two SPTD version pairs are kept side by side: 1.90 above and 2.13 here.
		/// </summary>
		public const int    SPTD_NEW_MAJOR_VERSION   = 2                                     ;
		public const int    SPTD_NEW_MINOR_VERSION   = 13                                    ;

		public const int    DTLITE               = 1                                     ;

		//Partner program support
		public const string PARTNER_PROGRAM_LINK_PARAMETER_NAME = ""                   ;
		public const string PARTNER_PROGRAM_LINK_PARAMETER       = ""                   ;
		public const string PARTNER_PROGRAM_LINK_PARAMETER_FIRST = ""                   ;
		public const string PARTNER_PROGRAM_LINK_PARAMETER_NEXT  = ""                   ;
		public const int    PARTNER_BRIVERIA_BUILD                   = 0                    ;
	};
}
