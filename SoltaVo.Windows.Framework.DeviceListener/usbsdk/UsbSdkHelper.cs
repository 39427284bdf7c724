/*
 * Wraps a native USB library loaded at run time. Initialize loads it from the path passed in,
 * binds its exports to delegates and prepares a managed callback, and Start hands that callback to
 * the native start function. The native side then reports numbered commands with a JSON text,
 * which usb_sdk_event_callback turns into DeviceStatus events through FireDevicestatusChanged. An
 * online command builds an AndroidDevice from an adb snapshot and fills a missing serial or IMEI
 * on a background thread before the online event fires. GetExistsDevice exposes that device and a
 * ready flag, and Stop kills adb processes, stops the library, frees it and drops the singleton.
 */
using System;
using SoltaVo.Windows.Framework.DeviceListener.UsbSdkListener;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.Services.Device;
using SoltaVo.Windows.Framework.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using SoltaVo.Windows.Framework.DeviceListener.AdbAdptor;

namespace SoltaVo.Windows.Framework.DeviceListener.usbsdk
{
    public class UsbSdkHelper : AbstractDeviceWatcher
    {
        /// <summary>
        /// Command codes arrive as the first argument of usb_sdk_event_callback and are compared
        /// exactly in its switch; a code with no case there, such as this one, raises no event but
        /// still gets 1 back.
        /// </summary>
        private const int WM_ADB_OPEN = 11024;
        // 开始下载USB驱动
        private const int WM_DRIVER_DOWNLOADING = 11025;
        // 访问驱动下载链接失败
        private const int WM_DRIVER_DOWNLOAD_ACCESS_URL_FAIL = 11026;
        // 驱动下载进度
        private const int WM_DRIVER_DOWNLOAD_PROGRESS = 11027;
        // USB驱动下载失败
        private const int WM_DRIVER_DOWNLOAD_FAIL = 11028;
        // 驱动安装中
        private const int WM_DRIVER_INSTALLING = 11029;
        // 驱动安装失败
        private const int WM_DRIVER_INSTALLING_FAIL = 11030;
        // 正在安装手机客户端
        private const int WM_APK_INSTALLING = 11031;
        // 手机客户端安装失败
        private const int WM_APK_INSTALLING_FAIL = 11032;
        // 手机客户端安装成功
        private const int WM_APK_INSTALLING_SUCCESS = 11033;
        // 获取手机设备信息失败
        private const int WM_PHONE_ADBDEBUG_EXCEPTION = 11034;
        // 手机版本强制升级
        private const int WM_PHONE_VERSION_FORCE_UPGRADE = 11035;
        // 驱动安装失败
        private const int WM_DRIVER_CHECK_FAIL = 11036;
        // 正在连接手机
        private const int WM_TRY_CONNECT_PHONE = 11037;
        // 手机连接成功
        private const int WM_CONNECT_PHONE_SUCCESS = 11038;
        // 手机连接失败
        private const int WM_CONNECT_PHONE_FAIL = 11039;
        // 扫描手机设备
        private const int WM_RESCAN_PHONE_BYADB = 11040;
        // 手机连接失败
        private const int WM_CHECK_PHONE_FAIL = 11041;
        // 手机离线
        private const int WM_DEVICE_OFFLINE = 11042;
        // PC客户端版本强制升级
        private const int WM_PC_VERSION_FORCE_UPGRADE = 11043;
        // 手机版本升级
        private const int WM_PHONE_VERSION_UPGRADE = 11044;
        // 手机SN冲突
        private const int WM_PHONE_SN_CONFLICT = 11045;
        // 手机SN无效
        private const int WM_PHONE_SN_ERROR = 11046;
        // 正在检测PC客户端版本是否强制更新
        private const int WM_USB_CHECKING = 11047;
        // 完成检测,用于js获知自动驱动下载安装，获知检查手机是否连接
        private const int WM_USB_CHECK_COMPLETE = 11048;

        // 正在恢复开发者模式
        private const int WM_CHECKING_ADBMODE = 11049;
        // 检查手机驱动
        private const int WM_CHECKING_ADB_DRIVER = 11050;
        // 连接手机
        private const int WM_CHECKING_ADB_CONNECTING = 11051;
        // 检测设备状态
        private const int WM_CHECKING_ADB_DEVICE_STATUS = 11052;
        // 正在安装手机客户端
        private const int WM_CHECKING_APK_INSTALL = 11053;
        // 启动手机客户端
        private const int WM_CHECKING_APK_STARTING = 11054;
        // 检测手机客户端版本
        private const int WM_CHECKING_APK_VERSION = 11055;
        // 检测乐安保手机客户端版本
        private const int WM_INSTALLING_LESAFE_APK_VERSION = 11056;
        // 检测乐动力手机客户端版本
        private const int WM_INSTALLING_LEPOWER_APK_VERSION = 11057;

        private const int WM_WAIT_DRIVER_INSTALL = 11058;

        //WM_KILL_THIRDPARTY_ADBSERVER 杀掉其它第三方adb server
        private const int WM_KILL_THIRDPARTY_ADBSERVER = 11059;

        //重启adb服务
        private const int WM_RESTART_ADBSERVER = 11060;

        private const int WM_HIDE_ALLWINDOW = 11061;
        private const int WM_DRIVER_DOWNLOAD_SUCCESS = 11062;
        private const int WM_DRIVER_INSTALLING_SUCCESS = 11063;
        private const int WM_RESTART_OS = 11064;
        private const int WM_ADB_DEBUG_ALWAY_FAIL = 11065;

        private const int WM_FOUND_SECOND_PHONE = 11066;
        private const int WM_SWITCH_PHONE = 11067;
        private const int WM_DEVICE_ONLINE = 11068;
        private const int WM_FOUND_WIFI_PHONE = 11069;


        private const int WM_KILL_ADBSERVER_FAIL = 11070;

        private const int WM_KILL_ADBSERVER_FAIL_1 = 11071;
        private const int WM_DIRVER_RESTART_OS = 11072;
        private const int WM_DIRVER_NOT_DIRVER = 11073;
        private const int WM_ALWAYS_NOT_CONNECT = 11074;
        private const int WM_ANDROID_SYSTEM_ERR = 11075;

        private const int WM_PHONE_ADBDEBUG_AUTH = 11076;
        private const int WM_PHONE_SLIENT_ADB_NOT_OPEN = 11077;



        //usbStart的回调函数
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int ONUSBHELPEREVENT_CB(UInt32 command, String device_info);

        /// <summary>
        /// Only this binding and the callback type carry an explicit Cdecl attribute; the delegate
        /// types below use the marshaler's default calling convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl,CharSet = CharSet.Ansi)]
        private delegate void fp_IUSB_start(IntPtr pfun);
        delegate void fp_IUSB_SendMessage(string msg);
        private delegate Boolean fp_IUSB_isPhone(String device_info);
        private delegate void fp_IUSB_startAdbServer();
        private delegate Boolean fp_IUSB_hasPhone();
        private delegate int fp_IUSB_stop();


        /// <summary>
        /// Built once when the type is first used; Stop sets it to null, so Instance returns null
        /// from then on, while references taken earlier still work.
        /// </summary>
        private static UsbSdkHelper usbhelper = new UsbSdkHelper();
        public static UsbSdkHelper Instance
        {
            get { return usbhelper; }
        }

        #region Delegate

        // 启动USBSDK
        private fp_IUSB_start m_usbStart;
        // 判断是否是手机
        private fp_IUSB_isPhone m_usbIsPhone;
        // 停止USBSDK
        private fp_IUSB_stop m_usbStop; 
        //无用
        private fp_IUSB_SendMessage m_usbSendMessage ;

        //无用
        private fp_IUSB_startAdbServer m_usbStartAdbServer ;
        private fp_IUSB_hasPhone m_usbHasPhone ;


        #endregion

        /// <summary>
        /// Module handle from LoadDll; IntPtr.Zero means the library isn't loaded or was freed, and
        /// Stop tears down only when it is non-zero.
        /// </summary>
        private IntPtr husbSdkHandle = IntPtr.Zero;

        /// <summary>
        /// Native pointer for callback; Start rebuilds it when it is zero, as it is after Stop.
        /// </summary>
        private IntPtr usbStartCallbackPtr = IntPtr.Zero;
        /// <summary>
        /// Holds the delegate behind usbStartCallbackPtr so the garbage collector can't collect it
        /// while native code may still call through the pointer; only Stop clears it, after the
        /// library is stopped and freed.
        /// </summary>
        private ONUSBHELPEREVENT_CB callback;
        /// <summary>
        /// Private, so the only instance is the one behind Instance.
        /// </summary>
        private UsbSdkHelper()
        {
            
        }
        /// <summary>
        /// The argument's ToString() is taken as the library path, so a null argument throws. If
        /// loading returns IntPtr.Zero, only an error is logged and every delegate stays null, so
        /// Start and the other wrappers throw NullReferenceException when invoked.
        /// </summary>
        public override void Initialize(Object args)
        {
            DynamicDllHelper dllhelper = new DynamicDllHelper();
            String userDefPath = args.ToString();
            LogHelper.LogInstance.Info(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk: LoadDll USBSDK.DLL From '{0}'", userDefPath));
            husbSdkHandle = dllhelper.LoadDll(userDefPath);
            if (husbSdkHandle != IntPtr.Zero)
            {
                m_usbStart = (fp_IUSB_start)dllhelper.LoadDelegate<fp_IUSB_start>("IUSB_start");
                m_usbIsPhone = (fp_IUSB_isPhone)dllhelper.LoadDelegate<fp_IUSB_isPhone>("IUSB_isPhone");
                m_usbStop = (fp_IUSB_stop)dllhelper.LoadDelegate<fp_IUSB_stop>("IUSB_stop");
                m_usbSendMessage = (fp_IUSB_SendMessage)dllhelper.LoadDelegate<fp_IUSB_SendMessage>("IUSB_SendMessage");
                m_usbStartAdbServer = (fp_IUSB_startAdbServer)dllhelper.LoadDelegate<fp_IUSB_startAdbServer>("IUSB_startAdbServer");
                m_usbHasPhone = (fp_IUSB_hasPhone)dllhelper.LoadDelegate<fp_IUSB_hasPhone>("IUSB_hasPhone");
                // Built here so Start can hand the native side a ready pointer; the delegate goes
                // into a field to keep it alive.
                callback = new ONUSBHELPEREVENT_CB(usb_sdk_event_callback);
                usbStartCallbackPtr = ConvertDelegate2IntPtr(callback);
                LogHelper.LogInstance.Info(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk: Load USBSDK.DLL From '{0}' Success",userDefPath));
            }
            else
            {
                LogHelper.LogInstance.Error(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk: Load USBSDK.DLL From '{0}' Failed",userDefPath));
            }
        }
        /// <summary>
        /// Needs a prior Initialize that loaded the library, because m_usbStart is invoked
        /// unconditionally. Events begin flowing into usb_sdk_event_callback once the native start
        /// has the pointer.
        /// </summary>
        public override void Start()
        {
            LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.usbStart(IntPtr funcPtr): Started listening device");
            if (usbStartCallbackPtr == IntPtr.Zero)
            {
                callback = new ONUSBHELPEREVENT_CB(usb_sdk_event_callback);
                usbStartCallbackPtr = ConvertDelegate2IntPtr(callback);
            }
            m_usbStart(usbStartCallbackPtr);
        }
        /// <summary>
        /// Kills the adb and MagicAdb processes, then stops the native side, and only then frees
        /// the module, since the stop call has to run while its code is still loaded. Everything
        /// sits in one try with an empty catch: if a step throws, the later steps are skipped and
        /// the handle, delegate and pointer keep their values.
        /// </summary>
        public override void Stop()
        {
            LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: Dispose USBSDK.DLL Start");
            if (husbSdkHandle != IntPtr.Zero)
            {
                try
                {
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: Kill 'adb' Process Start");
                    base.KillAdbProcess("adb");
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: Kill 'adb' Process Success");
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: Kill 'MagicAdb' Process Start");
                    base.KillAdbProcess("MagicAdb");
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: Kill 'MagicAdb' Process Success");
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: usbStop() Start");
                    usbStop();
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: usbStop() Success");
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: FreeLibrary USBSDK.DLL Start");
                    DynamicDllHelper.FreeLibrary(husbSdkHandle);
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: FreeLibrary USBSDK.DLL Success");
                    callback = null;
                    usbStartCallbackPtr = IntPtr.Zero;
                    husbSdkHandle = IntPtr.Zero;
                }
                catch (Exception ex)
                {                
                }
            }
            // Runs whether or not teardown succeeded.
            usbhelper = null;
            LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.Dispose: Dispose USBSDK.DLL Success");
        }

        /// <summary>
        /// Returns the last device built by an online command, or null after an offline command or
        /// before any device came online. The flag turns false on each online or offline command
        /// and true only after the online thread has finished CheckIMEI.
        /// </summary>
        public override object GetExistsDevice(ref bool initializeFinish)
        {
            initializeFinish = this.initializeFinish;
            return device;
        }

        /// <summary>
        /// Forwards the text to the native check and logs the answer; throws if Initialize didn't
        /// load the library.
        /// </summary>
        public bool usbIsPhone(String device_info)
        {
            bool isPhone = m_usbIsPhone(device_info);
            LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.usbIsPhone(string device_info): Device Is A Phone - " + isPhone);
            return isPhone;
        }
        /// <summary>
        /// 停止USBSDK
        /// </summary>
        public int usbStop()
        {
            LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.usbStop(): usbStop");
            // Called from Stop after the adb processes are killed and before the library is freed;
            // the native return value is passed through as is.
            return m_usbStop();
        }

        /// <summary>
        /// 启动USBSDK
        /// </summary>
        public void usbStart(IntPtr funcPtr)
        {
            // Unlike Start, this keeps no reference to the delegate behind funcPtr, so the caller
            // must keep that delegate reachable for as long as the native side may call it.
            m_usbStart(funcPtr);
        }

        /// <summary>
        /// not used
        /// </summary>
        public void usbSendMessage(String msg)
        {
            m_usbSendMessage(msg);
        }
        public void usbStartAdbServer()
        {
            LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.usbStartAdbServer(): usbStartAdbServer");
            m_usbStartAdbServer();
        }
        public bool usbHasPhone()
        {
            // Returns the native answer without logging; like the other wrappers it needs a
            // successful Initialize.
            return m_usbHasPhone();
        }

        public IntPtr ConvertDelegate2IntPtr(Delegate callback)
        {
            // The pointer stays valid only while the delegate itself is reachable; this method
            // does not root it, which is why Initialize and Start store the delegate in a field.
            return Marshal.GetFunctionPointerForDelegate(callback);

        }

        #region callback
        /// <summary>
        /// Called by the native side for every command. device_info is parsed as JSON first; if
        /// parsing throws, deviceinfo keeps the empty JObject, whose indexer yields null, and if
        /// the helper returns null the cases check for that, so a bad payload only skips the
        /// data-driven parts.
        /// </summary>
        private int usb_sdk_event_callback(uint command, String device_info)
        {

            JObject deviceinfo = new JObject();
            try
            {
                deviceinfo = JsonHelper.DeserializeJson2Jobjcet(device_info);
            }
            catch (Exception ex)
            {
                LogHelper.LogInstance.Error("SoltaVo.Windows.Framework.DeviceListener.usbsdk.usb_sdk_event_callback: Convert device_info To JObject Failed", ex);
            }

            // Cleared when a device comes online or goes offline, so GetExistsDevice reports
            // unfinished until the online thread has ended its IMEI check.
            if (command == WM_DEVICE_ONLINE || command == WM_DEVICE_OFFLINE)
                initializeFinish = false;
            // Each case maps one native code to one DeviceStatus event; codes not listed raise no
            // event.
            switch (command)
            {
                case WM_DRIVER_DOWNLOADING:
                    // 下载USB驱动
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DownLoadDriverStart));
                    break;
                case WM_DRIVER_DOWNLOAD_PROGRESS:
                    // The progress entry is read as a JValue and parsed with int.Parse on its
                    // text, so a payload of 42 gives the text "42" and an event carrying 42. A
                    // non-JValue entry leaves value null, and a non-integer text makes int.Parse
                    // throw; both are swallowed, so no progress event fires.
                    if (deviceinfo != null && deviceinfo["down_progress"] != null)
                    {
                        try
                        {
                            var value = deviceinfo["down_progress"] as JValue;
                            LogHelper.LogInstance.Info(string.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk.usb_sdk_event_callback: WM_DRIVER_DOWNLOAD_PROGRESS {0}",value)); 
                            FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DownLoadDriverProgress, int.Parse(value.ToString())));
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                    // 下载USB驱动进度条
                    break;
                case WM_DRIVER_INSTALLING:
                    // 驱动安装中
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.InstallDriving));
                    break;
                // DeviceNeedRestartSystem
                case WM_DIRVER_RESTART_OS:
                    // 重启操作系统
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceNeedRestartSystem));
                    break;
                case WM_RESTART_OS:
                    // 重启操作系统
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceNeedRestartSystem));
                    break;
                // This code and the two before it all raise DeviceNeedRestartSystem, so a handler
                // cannot tell them apart.
                case WM_DIRVER_NOT_DIRVER:
                    // 操作系统不匹配
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceNeedRestartSystem));
                    break;
                case WM_DRIVER_INSTALLING_SUCCESS:
                    // 安装驱动成功
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.InstallDriveSuccess));
                    break;
                case WM_DRIVER_INSTALLING_FAIL:
                   // 安装驱动失败
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.InstallDriveFailed));
                    break;
                case WM_ADB_DEBUG_ALWAY_FAIL:// 开启ADB调试模式失败
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.OpenAdbDeviceDebugAlwayFail));
                    break;
                case WM_PHONE_ADBDEBUG_AUTH:// 手机未授权
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceADBUnAuth));
                    break;

                case WM_APK_INSTALLING:
                    // 安装APK
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.InstallAppStart));
                    break;
                case WM_APK_INSTALLING_FAIL:
                    // 安装APK失败
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.InstallAppFailed));
                    break;
                case WM_APK_INSTALLING_SUCCESS:
                    // 安装APK成功
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.InstallAppSuccess));
                    break;
                case WM_PHONE_ADBDEBUG_EXCEPTION:
                    // 获取手机信息异常
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.ReadAndroidInfoException));
                    break;
                case WM_TRY_CONNECT_PHONE:
                    // 正在连接设备
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.ConnectingDevice));
                    break;
                case WM_CHECKING_ADBMODE:
                    //检测开发者模式
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingAdbMode));
                    break;
                case WM_CHECKING_ADB_DRIVER:
                    //检测驱动
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingAdbDriver));
                    break;
                case WM_CHECKING_ADB_CONNECTING:
                    //连接设备
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingAdbConnecting));
                    break;
                case WM_CHECKING_ADB_DEVICE_STATUS:
                    //检测设备状态
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingAdbDeviceStatus));
                    break;
                case WM_CHECKING_APK_INSTALL:
                    //正在安装手机客户端
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingApkInstall));
                    break;
                case WM_CHECKING_APK_STARTING:
                    //启动手机客户端
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingApkStarting));
                    break;
                case WM_CHECKING_APK_VERSION:
                    //检测手机客户端版本
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingApkVersion));
                    break;
                case WM_INSTALLING_LESAFE_APK_VERSION:
                    //检测乐安保客户端版本
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingLeSafeApkVersion));
                    break;
                case WM_INSTALLING_LEPOWER_APK_VERSION:
                    //检测乐动力客户端版本
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.CheckingLePowerApkVersion));
                    break;
                case WM_WAIT_DRIVER_INSTALL:
                    //驱动安装后需要等待
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.WaitForDriverInstall));
                    break;
                case WM_KILL_THIRDPARTY_ADBSERVER:
                    //杀掉其它第三方adb server
                    if (deviceinfo != null && deviceinfo["kill-name"] != null)
                    {
                        try
                        {
                            var value = deviceinfo["kill-name"] as JValue;
                            //杀掉adb.exe进程
                            //出现被占用用这句话
                            KillAdbProcess(value.Value.ToString());
                        }
                        catch(Exception ex) { }
                    }
                    // Runs in every case, after the optional process named under kill-name, whose
                    // failures are swallowed; the restart notification fires only after both
                    // kills.
                    base.KillAdbProcess("adb");
                    //重新启动AdbServer
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.RestartAdbServerNotification));
                    break;
                case WM_FOUND_WIFI_PHONE:
                    LogHelper.LogInstance.Debug(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk.WM_FOUND_WIFI_PHONE:."));
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceConnWifi));
                    break;

                // Only logged; no status event is raised for this code.
                case WM_FOUND_SECOND_PHONE:
                    //发现另一台手机需要切换
                    LogHelper.LogInstance.Debug(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk.WM_DEVICE_ONLINE: WM_FOUND_SECOND_PHONE"));
                    break;

                case WM_SWITCH_PHONE:
                    //发现另一台手机需要切换
                    LogHelper.LogInstance.Debug(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk.WM_SWITCH_PHONE: WM_SWITCH_PHONE"));
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.SwitchDevice));
                    break;

                case WM_DEVICE_ONLINE:
                    //找到新装备上线
                    //关闭原监听原设备的adb
                    LogHelper.LogInstance.Debug(String.Format("SoltaVo.Windows.Framework.DeviceListener.usbsdk.WM_DEVICE_ONLINE: WM_DEVICE_ONLINE"));
                    // The snapshot and device setup run on the callback thread before the worker
                    // starts, and the fields are replaced at once, so GetExistsDevice can already
                    // return this device while its flag is still false.
                    device = new AndroidDevice();
                    m_adbdevice = new AdbDevice();
                    m_adbdevice.TakeSnapShot();
                    device.Initialize(ref m_adbdevice.Properties);
                    // CheckIMEI may start the phone app and wait, so it runs off the callback
                    // thread; the online event fires only after it ends. The thread keeps its own
                    // device, since a later offline or online command nulls or replaces the fields.
                    AndroidDevice onlineDevice = device;
                    AdbDevice onlineAdbDevice = m_adbdevice;
                    onlinethread = new Thread(() =>
                    {
                        CheckIMEI(ref onlineDevice, onlineAdbDevice);
                        // Set before the event fires, so a handler calling GetExistsDevice from
                        // the event sees the check as finished.
                        initializeFinish = true;
                        FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceOnLine, onlineDevice));
                    });
                    // As a background thread it doesn't keep the process alive if it is still
                    // reading when the application exits.
                    onlinethread.IsBackground = true;
                    onlinethread.Start();
                    break;

                // The fields are cleared first, so GetExistsDevice returns null from here on.
                case WM_DEVICE_OFFLINE:
                    // 手机离线】
                    device = null;
                    m_adbdevice = null;
                    try
                    {
                        // If the online thread is aborted before it reaches its event, no
                        // DeviceOnLine follows this offline event; any exception from Abort is
                        // swallowed so the offline event still fires. The onlinethread field keeps
                        // the old thread object.
                        if (onlinethread != null)
                        {
                            onlinethread.Abort();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    // Fires after the fields are cleared, so a handler calling GetExistsDevice
                    // sees null and an unfinished flag.
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.DeviceOffLine));
                    break;


                case WM_KILL_ADBSERVER_FAIL:
                    //杀掉别人的adbserver失败            
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.KillAdbServerFail));
                    break;

                case WM_KILL_ADBSERVER_FAIL_1:
                    //杀掉别人的adbserver失败            
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.KillAdbServerFail_1));
                    break;
                case WM_ANDROID_SYSTEM_ERR:
                    //手机通讯失败            
                    FireDevicestatusChanged(new DeviceEventArgs(DeviceStatus.AndroidBadnessError));
                    break;
            }

            // Every command gets 1 back, including unhandled codes and payloads that failed to
            // parse.
            return 1;
        }

        /// <summary>
        /// Written by online and offline commands, read by GetExistsDevice.
        /// </summary>
        private AndroidDevice device;

        private AdbDevice m_adbdevice;

        /// <summary>
        /// volatile because the online thread writes it while GetExistsDevice may read it from
        /// another thread.
        /// </summary>
        private volatile bool initializeFinish = false;
        /// <summary>
        /// The most recent online worker; an offline command aborts it.
        /// </summary>
        private Thread onlinethread = null;
        /// <summary>
        /// Does work only when the serial or the IMEI is empty: DeviceInfoReader is initialized and
        /// run, and its result fills the gaps. A null result leaves both values as they are.
        /// </summary>
        private void CheckIMEI(ref AndroidDevice androidDeviceCheck, AdbDevice adbdevice)
        {
            if (string.IsNullOrEmpty(androidDeviceCheck.MobileSN) || string.IsNullOrEmpty(androidDeviceCheck.IMEI))
            {
                try
                {
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.CheckIMEI() :Use APK to read IMEI start...");
                    // 此手机未能读取序列号，需要启动APK进行读取
                    DeviceInfoReader reader = new DeviceInfoReader(androidDeviceCheck, adbdevice);
                    reader.Initialize();
                    DeviceReader_SN_IMEI readerSnimei = reader.Run();
                    if (readerSnimei != null)
                    {
                        // Only an empty value is replaced, so a value already read from adb
                        // properties is kept; with an empty serial and a present IMEI, only
                        // ResetMobileSN runs.
                        if (string.IsNullOrEmpty(androidDeviceCheck.MobileSN))
                        {
                            androidDeviceCheck.ResetMobileSN(readerSnimei.SN);
                        }
                        if (string.IsNullOrEmpty(androidDeviceCheck.IMEI))
                        {
                            androidDeviceCheck.ResetIMEI(readerSnimei.IMEI);
                        }
                    }
                    LogHelper.LogInstance.Info("SoltaVo.Windows.Framework.DeviceListener.usbsdk.CheckIMEI() :Use APK to read IMEI end.");
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so the online thread goes on to
                    // set initializeFinish and fire DeviceOnLine with whatever values the device
                    // has.
                    LogHelper.LogInstance.Error("SoltaVo.Windows.Framework.DeviceListener.usbsdk.CheckIMEI() :Use APK to read IMEI Error . ex:"+ex.ToString());
                }
            }

        }

        #endregion
    }
}
