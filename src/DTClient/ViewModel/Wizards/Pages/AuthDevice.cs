/*
 * Two value types: AuthDevice holds a device's id, name, and browse and transfer access levels,
 * and turns each level into a Localizable status, while InterfaceItem carries one IP string.
 */
using JalraLia.NET.Common.Localization;
using System;

namespace DTClient.ViewModel.Wizards.Pages
{
    #region Public Structs

    public struct AuthDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public FileTransfer.eAccessLevel BrowseAccessLevel { get; set; }
        public FileTransfer.eAccessLevel TransferAccessLevel { get; set; }

        /// <summary>
        /// Maps TransferAccessLevel to one of three Localizable ids; any value other than Deny,
        /// Prompt or Allow, such as an undefined cast, throws ArgumentOutOfRangeException on read.
        /// </summary>
        public Localizable TransferLocalizableStatus
        {
            get
            {
                switch (TransferAccessLevel)
                {
                    case FileTransfer.eAccessLevel.Deny: return new Localizable(6503);
                    case FileTransfer.eAccessLevel.Prompt: return new Localizable(6502);
                    case FileTransfer.eAccessLevel.Allow: return new Localizable(6252);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Uses the same three ids as TransferLocalizableStatus, so equal browse and transfer
        /// levels show the same status text.
        /// </summary>
        public Localizable BrowseLocalizableStatus
        {
            get
            {
                switch (BrowseAccessLevel)
                {
                    case FileTransfer.eAccessLevel.Deny: return new Localizable(6503);
                    case FileTransfer.eAccessLevel.Prompt: return new Localizable(6502);
                    case FileTransfer.eAccessLevel.Allow: return new Localizable(6252);
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// Stores the address only as a string; nothing here checks its format.
    /// </summary>
    public struct InterfaceItem
    {
        public string Ip { get; set; }
    }
    #endregion
}
