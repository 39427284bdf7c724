using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// Shown over the content area when the version service does not answer.
    /// </summary>
    public partial class ServerNorespond : UserControl
    {
        public ServerNorespond()
        {
            InitializeComponent();
            TbTip.Text = Properties.Resources.ServerNorespond_Tip;
        }
    }
}
