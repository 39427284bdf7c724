/*
 * Runs plugin icon downloads through one shared download controller and reports finished ones to
 * subscribers. The single instance is created lazily by Instance. It builds a
 * GeneralDownloadController and hooks the controller's status callback to
 * FireDownloadStatusChanged. Callers pass a download item to DownloadPlugIcon, which hands it to
 * the controller and logs any exception thrown while starting it. Every status change is logged.
 * When an item reaches Finished, IconDownloadSuccessEvent is raised with that item as a
 * PluginVersionModel.
 */
using System;
using SoltaVo.Windows.Framework.Download.DownloadControllerImpl;
using SoltaVo.Windows.Framework.Download.DownloadUnity;
using SoltaVo.Windows.Framework.Log4Net;
using MitaTo.UpdateVersion.Model;

namespace MitaTo.UpdateVersion.Plugin
{
    public class PluginIconDownload
    {
        #region event

        /// <summary>
        /// 后台下载通知完成 在下载后台同步更新
        /// </summary>
        public event EventHandler<PluginIconDownloadArgs> IconDownloadSuccessEvent;

        /// <summary>
        /// PluginIconDownloadArgs
        /// </summary>
        public class PluginIconDownloadArgs : EventArgs
        {
            /// <summary>
            /// 下载Model
            /// </summary>
            private PluginVersionModel downloadModelforIcon;

            /// <summary>
            /// 获取和设置下载Model
            /// </summary>
            public PluginVersionModel DownloadModelforIcon
            {
                get { return downloadModelforIcon; }
                set { downloadModelforIcon = value; }
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// 静态唯一实例
        /// </summary>
        private static volatile PluginIconDownload _instance = null;

        /// <summary>
        /// 加锁
        /// </summary>
        private static readonly object lockHelper = new object();

        #endregion

        #region 构造是私有的，不允许外界创建 单间模式

        /// <summary>
        /// 构造是私有的，不允许外界创建
        /// </summary>
        private PluginIconDownload()
        {
            controller = new GeneralDownloadController();
            // The controller calls back through this delegate on each status change; assigning
            // with = makes this handler the only one attached.
            controller.DownloadStatusChanged = this.FireDownloadStatusChanged;
        }

        #endregion

        #region 公共静态函数

        /// <summary>
        /// 单间模式
        /// </summary>
        public static PluginIconDownload Instance
        {
            get
            {
                // The first check skips the lock once the instance exists. The second check inside
                // the lock stops two threads that both saw null from each creating an instance.
                // The volatile field makes the finished instance visible to other threads.
                if (_instance == null)
                {
                    lock (lockHelper)
                    {
                        if (_instance == null)
                            _instance = new PluginIconDownload();
                    }
                }
                return PluginIconDownload._instance;
            }
        }

        #endregion
        #region 字段

        /// <summary>
        /// 下载管理
        /// AbstractDownloadInfo
        /// </summary>
        private AbstractDownloadInfo DownloadInfo;

        /// <summary>
        /// 下载控制器进入队列
        /// GeneralDownloadController
        /// </summary>
        private GeneralDownloadController controller;

        #endregion

        #region 公共函数

        /// <summary>
        /// 开始下载Icon
        /// </summary>
        /// <param name="data">下载的Model</param>
        public void DownloadPlugIcon(object data)
        {
            if (data != null)
            {

                // Keeps the latest item in DownloadInfo; each call overwrites the previous one.
                DownloadInfo = data as AbstractDownloadInfo;
                try
                {
                    controller.Start(DownloadInfo);
                }
                catch (Exception ex)
                {
                    // Failures from Start are only logged; nothing is rethrown to the caller.
                    LogHelper.LogInstance.Error("MitaTo.UpdateVersion.PluginIconDownload: Download Exception", ex);
                }
            }
        }

        /// <summary>
        /// 后台下载状态改变
        /// </summary>
        /// <param name="downloadInfo"></param>
        private void FireDownloadStatusChanged(AbstractDownloadInfo downloadInfo)
        {
            LogHelper.LogInstance.Info("MitaTo.UpdateVersion.PluginIconDownload: Download Status:" + downloadInfo.downloadStatus);
            if (downloadInfo.downloadStatus == DownloadStatus.Finished)
            {
                PluginIconDownloadArgs args = new PluginIconDownloadArgs();
                // The as cast yields null when the finished item is not a PluginVersionModel, and
                // subscribers then receive null. The event is always raised with a null sender.
                args.DownloadModelforIcon = downloadInfo as PluginVersionModel;
                if (IconDownloadSuccessEvent != null)
                {
                    IconDownloadSuccessEvent(null, args);
                }
            }
        }

        #endregion
    }
}
