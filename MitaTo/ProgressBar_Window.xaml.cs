using System;
using System.Windows;

namespace MitaTo
{
    /// <summary>
    /// Progress of the tool download; MainWindow writes PercentNum and StrDownloadSpeed once a
    /// second and closes it when the download ends.
    /// </summary>
    public partial class ProgressBar_Window : Window
    {
        public static readonly DependencyProperty PercentNumProperty =
            DependencyProperty.Register("PercentNum", typeof(double), typeof(ProgressBar_Window), new PropertyMetadata(0d));
        public static readonly DependencyProperty StrDownloadSpeedProperty =
            DependencyProperty.Register("StrDownloadSpeed", typeof(string), typeof(ProgressBar_Window), new PropertyMetadata(string.Empty));

        /// <param name="showPercent">whether the percent is written under the bar</param>
        /// <param name="title">text above the bar</param>
        /// <param name="canHide">an optional update may be hidden and go on in the background; a
        /// forced one keeps the window</param>
        public ProgressBar_Window(Window owner, bool showPercent, string title, bool canHide)
        {
            InitializeComponent();
            this.Owner = owner;
            TbTitle.Text = title;
            TbPercent.Visibility = showPercent ? Visibility.Visible : Visibility.Collapsed;
            BtnHide.Visibility = canHide ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The download info shown.
        /// </summary>
        public object ContentTag { get; set; }

        public double PercentNum
        {
            get { return (double)GetValue(PercentNumProperty); }
            set { SetValue(PercentNumProperty, value); }
        }

        public string StrDownloadSpeed
        {
            get { return (string)GetValue(StrDownloadSpeedProperty); }
            set { SetValue(StrDownloadSpeedProperty, value); }
        }

        private void BtnHide_ButtonClick(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
