using System;
using System.Linq;
using System.Windows;
using DTClient.View.SecondaryWindows;
using DTClient.ViewModel.ImageCatalog.Base;
using JalraLia.NET.Common.Utils;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    /// <summary>
    /// The iSCSI root (IsRoot) or one iSCSI server under it. The servers the user adds are kept in
    /// the registry as "host:port" entries joined by ';'. No iSCSI initiator is had here, so the
    /// servers' targets stay disconnected.
    /// </summary>
    public class ISCSIItem : ItemModel
    {
        public const string REG_NAMESPACE = @"Config\ISCSI";
        public const string REG_SERVERS = "Servers";
        public const int DEFAULT_PORT = 3260;

        public TargetState targetState { get; set; }

        public ISCSIItem()
        {
            itemType = ItemType.ISCSI;
            targetState = TargetState.Disconnected;
        }

        public int Port { get; set; }

        /// <summary>
        /// The iSCSI root with the servers read from the registry.
        /// </summary>
        public static ISCSIItem CreateRoot()
        {
            var root = new ISCSIItem { IsRoot = true, IsTreeItem = true, IsExpanded = true, Name = "iSCSI" };
            root.Refresh();
            return root;
        }

        public override string Header
        {
            get { return IsRoot ? Name : Name + ":" + Port; }
        }

        /// <summary>
        /// Adds the server under the root unless it is there; bSave writes the list to the registry.
        /// </summary>
        public void AddServer(string serverName, int port, bool bSave)
        {
            if (string.IsNullOrWhiteSpace(serverName))
                return;
            serverName = serverName.Trim();
            if (!FindServer(serverName, port))
            {
                var server = new ISCSIItem { Name = serverName, Port = port, IsTreeItem = true, Parent = this };
                Children.Add(server);
                ListChildren.Add(server);
            }
            if (bSave)
                Save();
        }

        private bool FindServer(string serverName, int port)
        {
            return Children.OfType<ISCSIItem>().Any(s => s.Port == port && string.Equals(s.Name, serverName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Shows the server's address and port; a change is kept in the registry.
        /// </summary>
        public void PropertiesServer()
        {
            if (IsRoot)
                return;
            var window = new ServerAndPortDialog();
            window.ServerName = Name;
            window.Port = Port;
            window.Owner = DTLiteUltraBaseApp.m_MainWnd;
            window.ShowDialog();
            if (window.WindowResult != MessageBoxResult.OK)
                return;
            Name = window.ServerName;
            Port = window.Port;
            OnPropertyChanged("Header");
            (Parent as ISCSIItem)?.Save();
        }

        public override void Remove()
        {
            var root = Parent as ISCSIItem;
            if (IsRoot || root == null)
                return;
            root.Children.Remove(this);
            root.ListChildren.Remove(this);
            root.Save();
        }

        /// <summary>
        /// The root reads the servers from the registry again; when they are the ones it lists, it
        /// keeps its items (and so the server chosen in the list).
        /// </summary>
        public override void Refresh()
        {
            if (!IsRoot)
                return;
            string servers = RegistryHelper.GetString(REG_NAMESPACE, REG_SERVERS, "");
            if (servers == ServersEntry())
                return;
            Children.Clear();
            ListChildren.Clear();
            foreach (string entry in servers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = entry.LastIndexOf(':');
                int port;
                if (colon > 0 && int.TryParse(entry.Substring(colon + 1), out port))
                    AddServer(entry.Substring(0, colon), port, false);
            }
        }

        private void Save()
        {
            RegistryHelper.SetString(REG_NAMESPACE, REG_SERVERS, ServersEntry());
        }

        private string ServersEntry()
        {
            return string.Join(";", Children.OfType<ISCSIItem>().Select(s => s.Name + ":" + s.Port));
        }
    }
}
