/*
 * WPF value converter that picks an icon for catalog items and list view models. It looks up
 * ImageSource resources in the application by key, and conversion runs one way only. The checks
 * run in a fixed order, and anything unmatched gets the "File" icon.
 */
using System.Windows.Data;
using System;
using System.Windows;
using System.IO;
using JalraLia.NET.Common.Localization;
using DTClient.ViewModel.ImageCatalog.Base;
using DotNetCommon.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System.Windows.Media;
using DTClient.ViewModel.ImageCatalog.Items;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.ViewModel.ImageCatalog.Base
{
	class ICIconConverter : IValueConverter
	{
		public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
		{
			if (o is ItemModel)
			{
				var itemModel = (ItemModel)o;

				// Order matters here: tree folders take priority, then an item's own Icon, then
				// the iSCSI states.
				if (itemModel.IsTreeItem && itemModel.itemType == ItemType.Folder)
				{
					return Application.Current.TryFindResource("Folder") as ImageSource;
				}
				else if (itemModel.Icon != null)
				{
					return itemModel.Icon;
				}
				else if (itemModel.itemType == ItemType.ISCSI)
				{
					// An ISCSI-typed item that is not an ISCSIItem matches nothing here and falls
					// through to the "File" icon.
					if (itemModel is DTClient.ViewModel.ImageCatalog.Items.ISCSIItem)
					{
						var item = (DTClient.ViewModel.ImageCatalog.Items.ISCSIItem)itemModel;

						// A root node shows the network icon. Other iSCSI items show online or
						// offline by whether the target is Connected.
						if (itemModel.IsRoot)
						{
							return Application.Current.TryFindResource("iSCSINetwork") as ImageSource;
						}
						else if (item.targetState == TargetState.Connected)
						{
							return Application.Current.TryFindResource("ServerOnline") as ImageSource;
						}
						else
						{
							return Application.Current.TryFindResource("ServerOffline") as ImageSource;
						}
					}
				}
			}
			else if (o is ListViewModel)
			{
				// ICListViewModel gets the catalog root icon, and any other ListViewModel gets the
				// iSCSI network icon.
				if (((ListViewModel)o) is ICListViewModel)
				{
					return Application.Current.TryFindResource("ICRoot") as ImageSource;
				}
				return Application.Current.TryFindResource("iSCSINetwork") as ImageSource;
			}

			// Fallback for null, unrecognised objects and unmatched items. TryFindResource yields
			// null when the key is absent.
			return Application.Current.TryFindResource("File") as ImageSource;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Icons are display-only, so converting back is never supported.
			throw new NotSupportedException();
		}
	}
}
