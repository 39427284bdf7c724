/*
 * WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace MitaTo.UserControls.CustomControls
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : UserControl
    {
        public Loading()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
