using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// Shown over the content area when the plug-in versions cannot be fetched for lack of network.
    /// </summary>
    public partial class NoNetwork : UserControl
    {
        public NoNetwork()
        {
            InitializeComponent();
            TbTip.Text = Properties.Resources.NoNetwork_Tip;
        }
    }
}
