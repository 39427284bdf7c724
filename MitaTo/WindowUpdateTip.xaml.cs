using System.Windows;
using System.Windows.Input;

namespace MitaTo
{
    /// <summary>
    /// Small note in the main window's lower right corner while a plug-in runs whose update was
    /// cancelled; a click offers the update again.
    /// </summary>
    public partial class WindowUpdateTip : Window
    {
        public WindowUpdateTip()
        {
            InitializeComponent();
            TbUpdateTip.Text = Properties.Resources.PlugInsUpdateTip_UpdateTipWindow;
        }

        private void TbUpdateTip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PlugInPanelModel selected = ApplcationClass.PlugInPanelModelCurrentSelected;
            if (selected == null || ApplcationClass.IsUpdatingPlug)
            {
                return;
            }
            selected.IsCancelUpdate = false;
            selected.IsHasNewViserion = true;
            ApplcationClass.UpdateTip.HideUpdateTipWindow();
            ApplcationClass.SetContentPresenterPlugin(new PlugInsUpdate_Tip() { TipType = TypeItems.PlugInsUpdateType.Advice });
        }
    }
}
