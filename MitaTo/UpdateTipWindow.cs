using System.Windows;

namespace MitaTo
{
    /// <summary>
    /// Shows, hides and places the plug-in update note (WindowUpdateTip) over the main window's
    /// lower right corner.
    /// </summary>
    public class UpdateTipWindow
    {
        private const double Margin = 20;

        public WindowUpdateTip UpdateTipWindowShow { get; set; }

        public void ShowUpdateTipWindow()
        {
            if (UpdateTipWindowShow != null)
            {
                ResetLocation();
                UpdateTipWindowShow.Show();
            }
        }

        public void HideUpdateTipWindow()
        {
            if (UpdateTipWindowShow != null)
            {
                UpdateTipWindowShow.Hide();
            }
        }

        /// <summary>
        /// Follows the main window when it moves, is maximised or restored.
        /// </summary>
        public void ResetLocation()
        {
            Window owner = ApplcationClass.ApplcationStartWindow;
            if (UpdateTipWindowShow == null || owner == null)
            {
                return;
            }
            Rect bounds = owner.WindowState == WindowState.Maximized
                ? SystemParameters.WorkArea
                : new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight);
            UpdateTipWindowShow.Left = bounds.Right - UpdateTipWindowShow.Width - Margin;
            UpdateTipWindowShow.Top = bounds.Bottom - UpdateTipWindowShow.Height - Margin;
        }
    }
}
