/*
 * Wraps one supported file type for display, reading its extension text and current association
 * state from the engine's file association manager when constructed.
 */
using System;
using System.Linq;
using UacHelper.SharedClasses;
using DotNetCommon.Utils;
using EngineLib;
using System.Windows;

namespace DotNetCommon.ViewModel
{
    public class ImageExtension : ImageExtensionBase
    {
        public ImageExtension(SupportedFileType fileType, string description = null)
        {
            _description = description;
            FileType = fileType;
            EngineHelper.DaemonEngine.GetFileAssociationManager().FileAssociationToString(fileType, out _extName);
            // A nonzero association result becomes true.
            Checked = Convert.ToBoolean(DotNetCommon.Utils.EngineHelper.DaemonEngine.GetFileAssociationManager().IsFileAssociated(fileType));
        }

        public string ExtName
        {
            get
            {
                // Without a description only the extension text is shown; otherwise the two are
                // joined by one space, so "x" and "y" give "x y".
                if (String.IsNullOrEmpty(_description))
                {
                    return _extName;
                }
                return String.Concat(_extName," ",_description);
            }
        }
    }
}
