/*
 * Main window of the tool. It lets only one copy of the process run and routes its title-bar
 * buttons and system close requests to one exit path. On load it registers shared services, starts
 * the USB device watcher and checks for a newer tool version. Version-check and download events
 * from UpdateManager's worker are marshalled onto the Dispatcher, where they set the menu's
 * new-version flag, show prompts, drive a progress window through a one-second timer, and finally
 * install the new version and exit. ApplcationClass.IsUpdatingPlug and
 * MainWindowControl.Instance.CanExit act as shared gates: while either says work is in progress,
 * check results are ignored and exiting needs confirmation.
 */
using SoltaVo.Windows.Framework.Download;
using SoltaVo.Windows.Framework.Download.DownloadUnity;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.Unity;
using SoltaVo.Windows.Framework.UpdateVersion;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using MitaTo.UpdateVersion.Model;
using MitaTo.UpdateVersion;
using MitaTo.Business;
using MitaTo.Common;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Threading;
using Microsoft.Win32;
using SoltaVo.Windows.Framework.DeviceListener;
using System.Timers;
using System.Resources;
using SoltaVo.Windows.Framework.HostController;
using DownloadUnity = SoltaVo.Windows.Framework.Download.DownloadUnity;

namespace MitaTo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : CustomWindowBase
    {
        #region 私有成员变量
        /// <summary>
        /// 工具启动时，是否可以创建唯一实例，实现工具大路径的控制。
        /// </summary>
        private static Semaphore singleInstanceWatcher;

        /// <summary>
        /// 是否创建唯一实例
        /// </summary>
        private static bool createdNew;

        /// <summary>
        /// 当工具退出时，首先释放相应的资源，防止因有关联处理而导致工具残留在进程中，无法真正退出。
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Fires once a second while a download reports downloading, copying NewVersionModel's byte
        /// counts and speed into the progress window; it is created disabled by
        /// InitializeUpdateProgressTimer.
        /// </summary>
        private System.Timers.Timer updateProgresstimer;

        /// <summary>
        /// 用于存储整个程序释放资源的状态值，如果处理于释放状态，那么就不再接收消息
        /// </summary>
        private volatile bool isDisposing = false;

        /// <summary>
        /// 人工主动触发升级时，弹出的菜单窗口
        /// </summary>
        private MenuPopupWindow menuPopup;

        /// <summary>
        /// 升级提示窗口
        /// </summary>
        private WindowUpdateTip updateTip;

        /// <summary>
        /// Latest version data from the update worker: set by a new_version check result and
        /// replaced on each download status event, so the progress timer and the install step read
        /// the most recent one.
        /// </summary>
        private VersionModel NewVersionModel;

        /// <summary>
        /// Progress window for the running download; created just before DownloadVersion is queued
        /// and closed by the download handler when the download fails or finishes.
        /// </summary>
        private ProgressBar_Window pgb;

        /// <summary>
        /// Wait dialog for a check the user started from the menu; the check-status handler closes
        /// it when a result arrives. It stays null until the first menu check.
        /// </summary>
        private MessageBox_Common msgCheckToolVersionCarsh;

        /// <summary>
        /// Nonzero while a plugin error message is on screen; FirePluginError reads and sets it
        /// with Interlocked so that an error arriving meanwhile is dropped instead of opening
        /// another dialog.
        /// </summary>
        private long lockFaltalErrorMsg;

        /// <summary>
        /// True from the menu's update request until the next check result, which
        /// SetUIbyManualTrigger answers with a dialog before clearing the flag.
        /// </summary>
        private bool manualTrigger = false;

        #endregion

        #region 构造函数
        public MainWindow()
        {
            // The semaphore is named after the assembly, so createdNew is true only for the first
            // process to create it; the static field keeps the handle for the life of this
            // process, and any later launch sees createdNew false.
            singleInstanceWatcher = new Semaphore(0, 1, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, out createdNew);
            if (createdNew)
            {
                this.InitializeComponent();
                this.InitialEvents();
            }
            else
            {
                // A second copy ends at once with exit code -1, before any window content is
                // built.
                Environment.Exit(-1);
            }
        }
        #endregion

        #region ResourceDisposable
        public void Dispose()
        {
            // The isDisposing guard makes repeated calls from the exit button, the install step or
            // Closing do the work only once; once set, it also lets MainWindow_Closing pass a
            // close through.
            if (!this.isDisposing)
            {
                LogHelper.LogInstance.Info("MitaTo.MainWindow.MainWindow_BtnExitClick: Dispose Resource And Exit The Application");
                this.isDisposing = true;
                //Dispose UMU resource
                MainWindowControl.Instance.Dispose();
                // Enabling the five-second timer sets a deadline: FireDisposeTimer then calls
                // Environment.Exit(0), whether or not the task started below has completed.
                this.timer.Enabled = true;
                Task.Factory.StartNew(() => { Dispose(this.timer); });
            }
        }
        #endregion

        #region Construtor
        private void InitialEvents()
        {
            // Setup that needs the template and the window's services waits for Loaded; the other
            // handlers attach to the inherited chrome button events and to Closing.
            this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(MainWindow_MouseLeftButtonDown);

            this.BtnExitClick += new EventHandler(MainWindow_BtnExitClick);
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            this.BtnMinClick += new EventHandler(MainWindow_BtnMinClick);
            this.BtnMaxClick += new EventHandler(MainWindow_BtnMaxClick);
            this.BtnNormalClick += new EventHandler(MainWindow_BtnNormalClick);
            this.BtnMenuClick += new EventHandler(MainWindow_BtnMenuClick);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registers the logger, the device watcher and an ADB executor in the shared
                // container under LSAContext names, so other code can look them up; this happens
                // before InitialResource starts the watcher.
                ContainerManager.Instance.RegisterService(LSAContext.ServiceName.LOGGER, LogHelper.LogInstance);
                ContainerManager.Instance.RegisterService(LSAContext.ServiceName.USBSDKHELPER, this.deviceWatcher);
                ContainerManager.Instance.RegisterService(LSAContext.ServiceName.ADBSERVICE, new AdbExecute());
                // Plugin failures reported by MainWindowControl are handled by FirePluginError.
                MainWindowControl.Instance.OnPluginError += new EventHandler<PluginErrorEventArgs>(this.FirePluginError);               
                // The new thread only posts InitialResource back to the UI thread with Invoke, so
                // InitialResource runs on the UI thread after this Loaded handler returns rather
                // than inside it.
                new Thread(() => {
                                 this.Dispatcher.Invoke(new Action(() =>
                                 {
                                     InitialResource();

                                 }), new object[] { });
                }).Start();

            }
            catch (Exception)
            {
            }
        }

        private void InitialResource()
        {
            // The timers and the menu popup are all created before CheckToolVersion subscribes to
            // the worker, because its handlers use menuPopup and updateProgresstimer, and through
            // Dispose they also use timer.
            this.InitUsbSdkListener();
            this.InitializeApplicationClass();
            this.InitializeDisposeTimer();
            this.InitializeUpdateProgressTimer();
            this.InitializeMenuPopUpWindow();
            this.CheckToolVersion();
        }

        private void InitUsbSdkListener()
        {
            // The ADB runner works from the application's base folder, and the watcher loads
            // UsbSdk.dll from that same folder.
            AdbCmdRunner.RunPath = AppDomain.CurrentDomain.BaseDirectory;
            this.deviceWatcher.Initialize(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UsbSdk.dll"));
            // Start runs on a pool thread so the device layer does not hold up the UI thread;
            // StartWacther logs any exception instead of rethrowing it.
            ThreadPool.QueueUserWorkItem(o => { this.StartWacther(); });
        }

        private void StartWacther()
        {
            try
            {
                this.deviceWatcher.Start();
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("MitaTo.MainWindow.StartWacther: Start UsbSdkListener Failed", ex);
            }
        }

        /// <summary>
        /// 初始化程序全局类ApplcationClass
        /// </summary>
        private void InitializeApplicationClass()
        {
            // GetTemplateChild returns null when the template has no part with that name, and the
            // as casts give null for a part of another type, so the last three fields can be null.
            ApplcationClass.ApplcationStartWindow = this;
            ApplcationClass.ContentPresenterPlugin = this.GetTemplateChild("MainContentPresenter") as ContentPresenter;
            ApplcationClass.CrashPanel = this.GetTemplateChild("GridCashUI") as Grid;
            ApplcationClass.LoadPanel = this.GetTemplateChild("LoadPanel") as Grid;
        }

        private void InitializeMenuPopUpWindow()
        {
            this.menuPopup = new MenuPopupWindow();
            this.menuPopup.Owner = this;
            this.menuPopup.TbAboutMouseDown += new EventHandler(menuPopup_TbAboutMouseDown);
            this.menuPopup.TbUpdateNewVersion += new EventHandler(menuPopup_TbUpdateNewVersion);
            // The popup and the update tip are published through ApplcationClass so other code can
            // reach these same instances.
            ApplcationClass.menuPopupWin = menuPopup;
            this.updateTip = new WindowUpdateTip();
            this.updateTip.Owner = this;
            // ApplcationClass.UpdateTip wraps this WindowUpdateTip; the maximize, restore and move
            // handlers call its ResetLocation.
            ApplcationClass.UpdateTip = new UpdateTipWindow();
            ApplcationClass.UpdateTip.UpdateTipWindowShow = updateTip;
        }

        private void InitializeDisposeTimer()
        {
            // 5000 ms is the delay between Dispose and the forced exit; the timer stays disabled
            // until Dispose enables it.
            this.timer = new System.Timers.Timer(5000);
            timer.Elapsed += new ElapsedEventHandler(this.FireDisposeTimer);
            this.timer.Enabled = false;
        }

        private void FireDisposeTimer(object sender, ElapsedEventArgs e)
        {
            // Disabled before exiting so the timer, which repeats by default, does not fire a
            // second time.
            this.timer.Enabled = false;
            Environment.Exit(0);
        }

        private void InitializeUpdateProgressTimer()
        {
            // A 1000 ms refresh for the progress window; ToolUpdateWorker_OnDownloadStatusChanged
            // enables it only while the status is downloading.
            this.updateProgresstimer = new System.Timers.Timer(1000);
            this.updateProgresstimer.Elapsed += new ElapsedEventHandler(updateProgresstimer_Elapsed);
            this.updateProgresstimer.Enabled = false;
        }

        private void updateProgresstimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            
            // Runs on a pool thread, so the fraction is computed here and only the UI update is
            // handed to the Dispatcher.
            double percent = 0;
            // The size check keeps percent at 0 until the total size is known, instead of dividing
            // by zero. Example: 2,500,000 of 10,000,000 bytes gives 0.25, shown as 25.
            if (this.NewVersionModel.downloadFileSize > 0)
            { 
                // Both sizes are turned into doubles through their text form, so the division
                // keeps its fractional part.
                percent = double.Parse(this.NewVersionModel.downloadedSize.ToString()) / double.Parse(this.NewVersionModel.downloadFileSize.ToString());
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.pgb.PercentNum = percent * 100;
                this.pgb.StrDownloadSpeed = this.NewVersionModel.downloadSpeed;
            }), new object[] { });
        }

        private void CheckToolVersion()
        {
            // The worker is initialized first, then both handlers are attached before CheckVersion
            // is called, so the first result reaches them.
            UpdateManager.Instance.InitializeToolVersionUpdate();
            UpdateManager.Instance.ToolUpdateWorker.OnCheckVersionStatusChanged += new EventHandler<CheckVersionEventArgs>(ToolUpdateWorker_OnCheckVersionStatusChanged);
            UpdateManager.Instance.ToolUpdateWorker.OnDownloadStatusChanged += new EventHandler<DownloadStatusChangedArgs>(ToolUpdateWorker_OnDownloadStatusChanged);
            UpdateManager.Instance.ToolUpdateWorker.CheckVersion();
            //start update push
            UpdateManager.Instance.toolAutoPush.Start();
        }
        #endregion

        /// <summary>
        /// Called by the status handler on the UI thread after its shared switch; it acts only for
        /// a check the user started from the menu.
        /// </summary>
        private void SetUIbyManualTrigger(CheckVersionStatus status)
        {
            if (!this.manualTrigger)
                return;
            // One check answers one menu request, whatever its result.
            this.manualTrigger = false;
            switch (status)
            {
                case CheckVersionStatus.new_version:
                    // A forced version already got its prompt in the status handler, so only an
                    // optional one is offered here, with OK and Cancel.
                    if (!this.NewVersionModel.ForceType)
                    { 
                        this.manualTrigger = false;
                        MessageBox_Common msg = new MessageBox_Common(this, TypeItems.MessageBoxType.OKCancel, MitaTo.Properties.Resources.FrameUpdateTip_UpdateTip, "OK", "Cancel");
                        msg.ShowDialog();
                        if (msg.MessageBoxChooseResult == MessageBoxResult.OK && this.NewVersionModel != null)
                        {
                            ApplcationClass.IsUpdatingPlug = true;
                            pgb = new ProgressBar_Window(this, true, "Downloading...", true);
                            pgb.ContentTag = this.NewVersionModel;
                            // The download is queued on a pool thread before the modal progress
                            // window opens; ShowDialog blocks here until the download handler
                            // closes pgb.
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                UpdateManager.Instance.ToolUpdateWorker.DownloadVersion(this.NewVersionModel);
                            });
                            pgb.ShowDialog();
                        }
                    }                    
                    break;
                // A menu check with no new version gets a message; error statuses already showed
                // one in the status handler and have no case here.
                case CheckVersionStatus.no_new_version:
                    this.manualTrigger = false;
                    MessageBox_Common nonewmsg = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.FrameUpdateTip_HasNoNewVersion, "OK", "");
                    nonewmsg.ShowDialog();
                    break;
            }
        }

        #region Eventhandler
        private void ToolUpdateWorker_OnCheckVersionStatusChanged(object sender, CheckVersionEventArgs e)
        {
            // While an update runs, or MainWindowControl reports it cannot exit, results are
            // ignored; only a pending wait dialog is closed, through BeginInvoke, because this
            // handler may run off the UI thread.
            if (ApplcationClass.IsUpdatingPlug || !MainWindowControl.Instance.CanExit)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (msgCheckToolVersionCarsh != null)
                    {
                        msgCheckToolVersionCarsh.Close();
                    }
                }));
                LogHelper.LogInstance.Info("MitaTo.MainWindow.ToolUpdateWorker_OnCheckVersionStatusChanged  . because of isupdating plug, retrn. checkversionstatus:" + e.Status.ToString());
                return;
            }
            LogHelper.LogInstance.Info("MitaTo.MainWindow.ToolUpdateWorker_OnCheckVersionStatusChanged event. checkversionstatus:" + e.Status.ToString());
            // Invoke blocks the worker's thread until the dialogs below are dismissed, since
            // ShowDialog runs inside this call.
            this.Dispatcher.Invoke(new Action(() =>
            {
                switch (e.Status)
                {
                    // All three error statuses show the same message; the wait dialog is closed
                    // first so that only the error dialog remains.
                    case CheckVersionStatus.failed:
                    case CheckVersionStatus.data_error:
                    case CheckVersionStatus.net_error:
                        if (msgCheckToolVersionCarsh != null)
                            msgCheckToolVersionCarsh.Close();
                        MessageBox_Common errormsg = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.CheckToolVersionFailed, "OK", "");
                        errormsg.ShowDialog();
                        break;
                    case CheckVersionStatus.new_version:
                        // The as cast gives null when Data is not a VersionModel, and the null
                        // check then skips both the prompt and the flags.
                        this.NewVersionModel = e.Data as VersionModel;
                        if(this.NewVersionModel != null)
                        {
                            if (msgCheckToolVersionCarsh != null)
                                msgCheckToolVersionCarsh.Close();
                            // A forced update offers only OK. Choosing it sets IsUpdatingPlug,
                            // which makes later check results be ignored and makes exiting ask
                            // first, until the download ends.
                            if (this.NewVersionModel.ForceType)//force update
                            {
                                MessageBox_Common msg = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.FrameUpdateTip_UpdateTip, "OK", "");
                                msg.ShowDialog();
                                if (msg.MessageBoxChooseResult == MessageBoxResult.OK)
                                {
                                    ApplcationClass.IsUpdatingPlug = true;
                                    pgb = new ProgressBar_Window(this, true, "Downloading...", false);
                                    pgb.ContentTag = this.NewVersionModel;
                                    ThreadPool.QueueUserWorkItem(o =>
                                    {
                                        UpdateManager.Instance.ToolUpdateWorker.DownloadVersion(this.NewVersionModel);
                                    });
                                    pgb.ShowDialog();
                                }
                            }
                            else//normal update
                            {
                                // An optional update is only flagged on the menu and in
                                // ApplcationClass; its download starts after the user requests a
                                // check from the menu.
                                this.menuPopup.HasNewVersion = true;
                                ApplcationClass.FrameHasNewVersion = true;
                            }
                        }                                                                       
                        break;
                    case CheckVersionStatus.no_new_version:
                        this.menuPopup.HasNewVersion = false;
                        ApplcationClass.FrameHasNewVersion = false;
                        if (msgCheckToolVersionCarsh != null)
                            msgCheckToolVersionCarsh.Close();
                        break;
                    case CheckVersionStatus.none:
                        break;
                }
                // Runs after the switch for every status, so a menu-requested check also gets its
                // follow-up dialog.
                this.SetUIbyManualTrigger(e.Status);
            }));
        }

        private void ToolUpdateWorker_OnDownloadStatusChanged(object sender, DownloadStatusChangedArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Status events that carry no data are ignored.
                if (e.Data != null)
                {
                    // The refresh timer is stopped on every event and restarted only for
                    // downloading, so progress updates stop at any other status.
                    this.updateProgresstimer.Enabled = false;
                    NewVersionModel = e.Data as VersionModel;
                    switch (NewVersionModel.downloadStatus)
                    {
                        case DownloadUnity.DownloadStatus.downloading:
                            this.updateProgresstimer.Enabled = true;
                            break;
                        // Generic failures close the progress window, show a message, and restore
                        // the new-version flags and IsUpdatingPlug, so the user can try again from
                        // the menu.
                        case DownloadUnity.DownloadStatus.connect_failed:
                        case DownloadUnity.DownloadStatus.response_error:
                        case DownloadUnity.DownloadStatus.stream_error:
                        case DownloadUnity.DownloadStatus.data_error:
                        case DownloadUnity.DownloadStatus.match_failed:
                        case DownloadUnity.DownloadStatus.not_enough_space:
                        case DownloadUnity.DownloadStatus.sys_error:
                            pgb.Close();
                            MessageBox_Common msg = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.FrameUpdateTip_DownloadFailed, "OK", "");
                            msg.ShowDialog();
                            this.menuPopup.HasNewVersion = true;
                            ApplcationClass.FrameHasNewVersion = true;
                            ApplcationClass.IsUpdatingPlug = false;
                            break;
                        // Same recovery as the generic failures, with an MD5-specific message.
                        case DownloadUnity.DownloadStatus.md5check_failed:
                            pgb.Close();
                            MessageBox_Common msgmd5check_failed = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.FrameUpdateTip_DownloadFailed_MD5CheckFailed, "OK", "");
                            msgmd5check_failed.ShowDialog();
                            this.menuPopup.HasNewVersion = true;
                            ApplcationClass.FrameHasNewVersion = true;
                            ApplcationClass.IsUpdatingPlug = false;
                            break;
                        // Same recovery again, with a disk-space message.
                        case DownloadUnity.DownloadStatus.no_enought_disk_space:
                            pgb.Close();
                            MessageBox_Common msgno_enought_disk_space = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.FrameUpdateTip_DownloadFailed_NoEnoughSpace, "OK", "");
                            msgno_enought_disk_space.ShowDialog();
                            this.menuPopup.HasNewVersion = true;
                            ApplcationClass.FrameHasNewVersion = true;
                            ApplcationClass.IsUpdatingPlug = false;
                            break;
                        // Nothing changes while connecting; the refresh timer stays off until the
                        // status becomes downloading.
                        case DownloadUnity.DownloadStatus.connecting:
                            break;
                        // A forced version offers only Install; an optional one also offers
                        // Cancel.
                        case DownloadUnity.DownloadStatus.downloaded:
                            pgb.Close();
                            MessageBox_Common msgNeedInstall;
                            if (NewVersionModel.ForceType)
                            {
                                msgNeedInstall = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, MitaTo.Properties.Resources.FrameUpdateTip_InstallTip, "Install", "");
                            }
                            else
                            {
                                msgNeedInstall = new MessageBox_Common(this, TypeItems.MessageBoxType.OKCancel, MitaTo.Properties.Resources.FrameUpdateTip_InstallTip, "Install", "Cancel");
                            }
                            msgNeedInstall.ShowDialog();
                            switch (msgNeedInstall.MessageBoxChooseResult)
                            {
                                case MessageBoxResult.OK:
                                    // Installing is followed by Dispose, so the process ends
                                    // within five seconds through the dispose timer.
                                    UpdateManager.Instance.ToolUpdateWorker.InstallVersion(this.NewVersionModel);
                                    this.Dispose();
                                    break;
                                case MessageBoxResult.Cancel:
                                    // Cancel clears IsUpdatingPlug but leaves the menu's
                                    // new-version flag as it was.
                                    ApplcationClass.IsUpdatingPlug = false;                               
                                    break;
                            }
                            msgNeedInstall.Close();
                            break;
                        case DownloadUnity.DownloadStatus.none:
                            break;
                        default:
                            // Any unlisted status only ends the updating state.
                            ApplcationClass.IsUpdatingPlug = false;
                            break;
                    }
                }
            }));
        }
        /// <summary>
        /// 插件出现异常时的事件处理
        /// </summary>
        private void FirePluginError(object sender, PluginErrorEventArgs e)
        {
            // While one plugin error message is open, later errors return here without a dialog
            // and without closing their plugin.
            if (Interlocked.Read(ref this.lockFaltalErrorMsg) != 0)
                return;

            Interlocked.Exchange(ref this.lockFaltalErrorMsg, 1);
            try
            {
                string msgString = string.Format(Properties.Resources.Plugin_Fatal_Error_Message, e.Plugin.pluginInfo.PluginName);
                MessageBox_Common msg = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, msgString, "OK", "");
                msg.ShowDialog();

                // The plugin is closed only after the user dismisses the message.
                MainWindowControl.Instance.ClosePlugin(e.Plugin);
            }
            finally
            {
                // finally reopens the gate even if the dialog or ClosePlugin throws.
                Interlocked.Exchange(ref this.lockFaltalErrorMsg, 0);
            }
        }

        private void MainWindow_BtnExitClick(object sender, EventArgs e)
        {
            MessageBox_Common msg;
            // A busy MainWindowControl takes precedence over a running update. Each case asks for
            // confirmation, and Cancel leaves the window open.
            if (!MainWindowControl.Instance.CanExit) 
            {
                msg = new MessageBox_Common(this, TypeItems.MessageBoxType.OKCancel, MitaTo.Properties.Resources.Warning_Close_Flashing, "OK", "Cancel");
                msg.ShowDialog();
                if (msg.MessageBoxChooseResult == MessageBoxResult.OK)
                {
                    this.Dispose();
                }
            }
            else if (ApplcationClass.IsUpdatingPlug)
            {
                msg = new MessageBox_Common(this, TypeItems.MessageBoxType.OKCancel, MitaTo.Properties.Resources.Warning_Close_Updating, "OK", "Cancel");
                msg.ShowDialog();
                if (msg.MessageBoxChooseResult == MessageBoxResult.OK)
                {
                    this.Dispose();
                }
            }
            else
            {
                // With nothing in progress, the tool exits without asking.
                this.Dispose();
            }
        }

        /// <summary>
        /// A close the system asks for (Alt+F4, the taskbar's Close) takes the exit button's path:
        /// its warnings, then Dispose, which ends the process. Once Dispose has begun, a close goes through.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.isDisposing)
            {
                e.Cancel = true;
                this.MainWindow_BtnExitClick(this, EventArgs.Empty);
            }
        }

        private void MainWindow_BtnMinClick(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void MainWindow_BtnMaxClick(object sender, EventArgs e)
        {
            // MaxHeight is set to the work-area height so a maximized window stops at the work
            // area and leaves the taskbar visible.
            this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
            this.WindowState = System.Windows.WindowState.Maximized;
            // The update tip is repositioned after each change of window state.
            ApplcationClass.UpdateTip.ResetLocation();
        }

        private void MainWindow_BtnNormalClick(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
            ApplcationClass.UpdateTip.ResetLocation();
        }

        private void MainWindow_BtnMenuClick(object sender, EventArgs e)
        {
            if (this.menuPopup != null)
            {
                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    // Fixed offsets: when maximized, 41 below the screen top and 195 in from the
                    // primary screen's right edge; when normal, 41 below and 730 right of the
                    // window's top-left. In other states the popup keeps its last position.
                    this.menuPopup.SetPositon(41, System.Windows.SystemParameters.PrimaryScreenWidth - 195);
                }
                else if (this.WindowState == WindowState.Normal) 
                {
                    this.menuPopup.SetPositon(this.Top + 41, this.Left + 730);
                }
                this.menuPopup.Show();
            }
        }

        private void menuPopup_TbAboutMouseDown(object sender, EventArgs e)
        {
            this.menuPopup.Hide();
            // The about box shows the text that CommonHelper.GetCurrentVersion returns.
            MessageBox_Common about = new MessageBox_Common(this, TypeItems.MessageBoxType.OK, CommonHelper.GetCurrentVersion(), "OK", "");
            about.ShowDialog();

        }

        private void menuPopup_TbUpdateNewVersion(object sender, EventArgs e)
        {
            // Same gate as the status handler: a menu check is ignored while an update runs or
            // when MainWindowControl cannot exit.
            if (!ApplcationClass.IsUpdatingPlug && MainWindowControl.Instance.CanExit)
            {
                // manualTrigger is set before the check starts, so its result reaches
                // SetUIbyManualTrigger.
                this.manualTrigger = true;
                this.menuPopup.Hide();
                this.msgCheckToolVersionCarsh = new MessageBox_Common(this, TypeItems.MessageBoxType.Cash_Wait, "", "", "");
                msgCheckToolVersionCarsh.StrCashTip = "Checking...";
                CheckToolVision();
            }
        }

        private void CheckToolVision()
        {
            // BeginInvoke lets CheckVersion be called before the modal wait dialog starts its
            // loop; the status handler closes that dialog, and once closed it is not shown.
            bool waitClosed = false;
            // The flag records a close that happens before the posted ShowDialog runs, because WPF
            // throws when a closed window is shown.
            msgCheckToolVersionCarsh.Closed += (s, e) => waitClosed = true;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (msgCheckToolVersionCarsh != null && !msgCheckToolVersionCarsh.IsActive && !waitClosed)
                {
                    msgCheckToolVersionCarsh.ShowDialog();
                }
            }));
            UpdateManager.Instance.ToolUpdateWorker.CheckVersion();
        }

        private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = Mouse.GetPosition(this);
            // Only presses within the top 920 by 40 region start a drag, and DragMove needs the
            // left button to still be down.
            if ((position.X >= 0 && position.X <= 920) && (position.Y >= 0 && position.Y <= 40))
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            //判断菜单窗口是否显示，当显示时，如果点击在任何位置，就让比能
            if (this.menuPopup.IsVisible && this.menuPopup.IsNeedClose)
            {
                // A click on the main window while IsNeedClose is false only sets it; a later
                // click while it is set hides the popup and clears the flag, and any click while
                // the popup is hidden clears it.
                this.menuPopup.Hide();
                this.menuPopup.IsNeedClose = false;
            }
            else if (this.menuPopup.IsVisible && !this.menuPopup.IsNeedClose)
                this.menuPopup.IsNeedClose = true;
            else
                this.menuPopup.IsNeedClose = false;
        }

        private void mainWindow_LocationChanged(object sender, EventArgs e)
        {
            if (this.menuPopup != null && this.menuPopup.IsVisible)
            {
                // Keeps an open menu at the same offset from the window as the normal-state
                // position that MainWindow_BtnMenuClick uses.
                this.menuPopup.SetPositon(this.Top + 41, this.Left + 730);
            }
            if (ApplcationClass.UpdateTip != null)
                ApplcationClass.UpdateTip.ResetLocation();
        }
        #endregion
    }
}
