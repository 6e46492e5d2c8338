using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace JalraLia.NET.Common.Utils.UserSecurity
{
    /// <summary>
    /// What the current Windows user may do with a folder, read from the folder's access rules.
    /// </summary>
    public class CurrentUserSecurity
    {
        private readonly WindowsIdentity _currentUser;
        private readonly WindowsPrincipal _currentPrincipal;

        public CurrentUserSecurity()
        {
            _currentUser = WindowsIdentity.GetCurrent();
            _currentPrincipal = new WindowsPrincipal(_currentUser);
        }

        /// <summary>
        /// The system folders that are not to be chosen as a target (see <see cref="KnownFolders"/>).
        /// </summary>
        public List<string> KnownFolderPaths => KnownFolders.GetAllKnownPaths();

        /// <summary>
        /// True when a rule for the user or one of the user's groups allows all of the rights and
        /// no such rule denies any of them. Rights of 0 asks only for some allowed access.
        /// </summary>
        public bool HasAccess(DirectoryInfo directory, FileSystemRights right)
        {
            AuthorizationRuleCollection rules =
                directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            bool allowed = false;
            foreach (FileSystemAccessRule rule in rules)
            {
                if (!AppliesToCurrentUser(rule.IdentityReference))
                    continue;
                if (rule.AccessControlType == AccessControlType.Deny)
                {
                    if ((rule.FileSystemRights & right) != 0)
                        return false;
                }
                else if ((rule.FileSystemRights & right) == right)
                {
                    allowed = true;
                }
            }
            return allowed;
        }

        private bool AppliesToCurrentUser(IdentityReference identity)
        {
            return identity.Equals(_currentUser.User) ||
                   (identity is SecurityIdentifier sid && _currentPrincipal.IsInRole(sid));
        }
    }
}
