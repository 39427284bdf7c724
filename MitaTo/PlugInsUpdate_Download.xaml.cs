using System.Windows;
using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// Progress of a plug-in download in the content area; PlugInPanel writes DownloadPercent
    /// and StrDownloadSpeed once a second.
    /// </summary>
    public partial class PlugInsUpdate_Download : UserControl
    {
        /// <summary>
        /// Holds a value from 0 to 100. PlugInPanel multiplies the received fraction by 100 and
        /// caps the fraction at 1.
        /// </summary>
        public static readonly DependencyProperty DownloadPercentProperty =
            DependencyProperty.Register("DownloadPercent", typeof(double), typeof(PlugInsUpdate_Download), new PropertyMetadata(0d));
        /// <summary>
        /// The speed text from the download model, passed on unformatted.
        /// </summary>
        public static readonly DependencyProperty StrDownloadSpeedProperty =
            DependencyProperty.Register("StrDownloadSpeed", typeof(string), typeof(PlugInsUpdate_Download), new PropertyMetadata(string.Empty));

        public PlugInsUpdate_Download()
        {
            InitializeComponent();
            TbDownloadingTip.Text = Properties.Resources.PlugInsUpdateTip_DownloadingTip;
        }

        public double DownloadPercent
        {
            get { return (double)GetValue(DownloadPercentProperty); }
            set { SetValue(DownloadPercentProperty, value); }
        }

        public string StrDownloadSpeed
        {
            get { return (string)GetValue(StrDownloadSpeedProperty); }
            set { SetValue(StrDownloadSpeedProperty, value); }
        }
    }
}
