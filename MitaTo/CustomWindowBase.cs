using System;
using System.Windows;
using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// Window without system chrome. Its template (Themes/CustomWindowBase.xaml) holds the title
    /// bar, the plug-in list, the content area (MainContentPresenter), the error panel
    /// (GridCashUI) and the loading panel (LoadPanel); the title-bar buttons raise the Btn*Click
    /// events.
    /// </summary>
    public class CustomWindowBase : Window
    {
        public event EventHandler BtnMenuClick;
        public event EventHandler BtnMinClick;
        public event EventHandler BtnMaxClick;
        public event EventHandler BtnNormalClick;
        public event EventHandler BtnExitClick;

        private Button btnMax;
        private Button btnNormal;

        public CustomWindowBase()
        {
            this.SetResourceReference(StyleProperty, "CustomWindowBaseStyle");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            HookButton("BtnMenu", () => BtnMenuClick);
            HookButton("BtnMin", () => BtnMinClick);
            HookButton("BtnExit", () => BtnExitClick);
            btnMax = HookButton("BtnMax", () => BtnMaxClick);
            btnNormal = HookButton("BtnNormal", () => BtnNormalClick);
            ShowMaxOrNormalButton();
        }

        /// <summary>
        /// Maximise is offered in the normal state and restore in the maximised state.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            ShowMaxOrNormalButton();
        }

        private Button HookButton(string partName, Func<EventHandler> handler)
        {
            Button button = this.GetTemplateChild(partName) as Button;
            if (button != null)
            {
                button.Click += (s, e) =>
                {
                    EventHandler click = handler();
                    if (click != null) click(this, EventArgs.Empty);
                };
            }
            return button;
        }

        private void ShowMaxOrNormalButton()
        {
            bool maximized = this.WindowState == WindowState.Maximized;
            if (btnMax != null) btnMax.Visibility = maximized ? Visibility.Collapsed : Visibility.Visible;
            if (btnNormal != null) btnNormal.Visibility = maximized ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
