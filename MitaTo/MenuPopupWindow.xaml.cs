/*
 * Shows a small popup menu with About and Check Update items that pass their clicks on to
 * subscribers through TbAboutMouseDown and TbUpdateNewVersion, clearing IsNeedClose each time.
 * While the window is visible, a 500 ms timer polls ApplcationClass.IsUpdatingPlug and
 * MainWindowControl.Instance.CanExit and paints the Check Update text white or black to match.
 * Activation starts the timer, and the first tick that finds the window hidden stops it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MitaTo.Business;
using System.Windows.Interop;
using MitaTo.Properties;
using MitaTo.UpdateVersion;
using SoltaVo.Windows.Framework.UpdateVersion;

namespace MitaTo
{
    /// <summary>
    /// MenuPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MenuPopupWindow : Window
    {
        public event EventHandler TbAboutMouseDown;
        public event EventHandler TbUpdateNewVersion;

        /// <summary>
        /// 检查更新和关于菜单弹窗的初始
        /// </summary>
        private bool isNeedClose = false;
        /// <summary>
        /// 是否需要右下角点击时，弹出窗口进行关闭
        /// </summary>
        public bool IsNeedClose
        {
            get { return isNeedClose; }
            set { isNeedClose = value; }
        }

        /// <summary>
        /// 定时器
        /// </summary>
        private System.Timers.Timer timer;

        public MenuPopupWindow()
        {
            InitializeComponent();

            // The timer is only created here; it starts when OnActivated calls TimerAction.
            timer = new System.Timers.Timer();
            timer.Interval = 500;
            timer.Elapsed += (s, e) =>
            {
                // Elapsed runs on a thread-pool thread, so the work is marshalled to the UI
                // thread, where IsVisible and tbCheckUpdate may be touched.
                Dispatcher.Invoke(new Action(() =>
                {
                    if (IsVisible)
                    {
                        if (!ApplcationClass.IsUpdatingPlug && MitaTo.Business.MainWindowControl.Instance.CanExit)
                        {
                            CanUpdateVersion(true);
                        }
                        else
                        {
                            CanUpdateVersion(false);
                        }
                    }
                    else
                    {
                        // A tick on a hidden window stops the timer, and polling resumes only at
                        // the next activation.
                        TimerAction();
                    }
                }));
            };
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Each activation restarts polling if the window is visible at that moment.
            TimerAction();
        }

        private void tbAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Subscribers get the original sender and mouse arguments before the flag is cleared.
            if (TbAboutMouseDown != null) TbAboutMouseDown(sender, e);

            IsNeedClose = false;
        }

        /// <summary>
        /// 设置window的绝对位置
        /// </summary>
        /// <param name="top"></param>
        /// <param name="left"></param>
        public void SetPositon(double top, double left)
        {
            // Callers must pass the vertical coordinate first.
            this.Top = top;
            this.Left = left;
        }

        public bool HasNewVersion
        {
            set
            {
                // Collapsed, not Hidden, so the marker takes no layout space when there is no new
                // version.
                EpHasNewVersion.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void tbCheckUpdate_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (TbUpdateNewVersion != null) TbUpdateNewVersion(sender, e);

            IsNeedClose = false;
        }

        /// <summary>
        /// 设置右下角小窗口的检查更新按钮状态
        /// </summary>
        /// <param name="canUpdate">whether or not can update</param>
        private void CanUpdateVersion(bool canUpdate)
        {
            // Only the colour changes: tbCheckUpdate_MouseDown raises TbUpdateNewVersion whatever
            // this state is.
            if (canUpdate)
            {
                this.tbCheckUpdate.Foreground = System.Windows.Media.Brushes.White;
            }
            else
            {
                this.tbCheckUpdate.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// 定时器开始或者暂停的操作
        /// </summary>
        private void TimerAction()
        {
            // The null check lets TimerAction run safely even when timer has not been assigned.
            if(timer != null)
            {
                if (!this.IsVisible)
                {
                    this.timer.Enabled = false;
                    this.timer.Stop();
                }
                else
                {
                    timer.Enabled = true;
                    timer.Start();
                }
            }
        }
    }
}
