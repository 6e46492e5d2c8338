using System.Windows;
using DTClient.ViewModel.ImageCatalog.Items;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace DTClient.View.SecondaryWindows
{
    /// <summary>
    /// Asks for an iSCSI server's address and port. OK closes it only with an address and a port
    /// number.
    /// </summary>
    public partial class ServerAndPortDialog : BaseSecondaryWindow
    {
        public ServerAndPortDialog()
        {
            InitializeComponent();
            Port = ISCSIItem.DEFAULT_PORT;
            Loaded += (s, e) => ServerBox.Focus();
        }

        public string ServerName
        {
            get { return ServerBox.Text.Trim(); }
            set { ServerBox.Text = value; }
        }

        /// <summary>
        /// The port typed, or 0 when it is not a port number.
        /// </summary>
        public int Port
        {
            get
            {
                int port;
                return int.TryParse(PortBox.Text.Trim(), out port) && port > 0 && port < 65536 ? port : 0;
            }
            set { PortBox.Text = value.ToString(); }
        }

        public override void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServerName.Length == 0)
            {
                ServerBox.Focus();
                return;
            }
            if (Port == 0)
            {
                PortBox.Focus();
                PortBox.SelectAll();
                return;
            }
            base.OkButton_Click(sender, e);
        }
    }
}
