/*
 * Checks a caller-supplied plugin list against plugin records read through an IVersionData store,
 * and reports progress and results to subscribers through a single status event. Check reads the
 * stored records and drops invalid and duplicate ones. It then reconciles the caller's list with
 * the stored records by PluginID, marks entries whose stored version is newer, saves the list on a
 * background task when needed and starts icon downloads. UpdateDataAfterInstallSuccess relies on
 * the lists that Check builds. ListExtensions and Equality<T> provide the key-based merge and
 * comparison that Check uses.
 */
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.UpdateVersion;
using SoltaVo.Windows.Framework.Unity;
using MitaTo.UpdateVersion.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace MitaTo.UpdateVersion.Plugin
{
    /// <summary>
    /// Only one Check runs at a time per instance, gated by m_CheckVersionLocker; both plugin lists
    /// are shared by Check, UpdateDataAfterInstallSuccess and the background icon and save tasks.
    /// </summary>
    public class PluginCheckVersion : IVersionCheck
    {
        #region 事件声明
        public event EventHandler<CheckVersionEventArgs> OnCheckVersionStatusChanged;
        #endregion

        #region 变量声明
        /// <summary>
        /// 0 means idle and 1 means a Check is running; it is only changed through Interlocked so
        /// the test and the set cannot interleave between threads.
        /// </summary>
        private long m_CheckVersionLocker = 0;
        /// <summary>
        /// 是否需要更新 True->需要更新 False->不需要更新
        /// </summary>
        private volatile bool HasUpdate = false;
        /// <summary>
        /// 是否需要序列化json 文件
        /// </summary>
        private volatile bool NeedSave = false;
        #endregion

        /// <summary>
        /// 当前插件的数量
        /// </summary>
        int currentCount = 0;

        //获取是否正在运行
        public bool CheckVersionIsRunning
        {
            get
            {
                // Interlocked.Read makes the read of the 64-bit field atomic even on 32-bit
                // processes.
                if (Interlocked.Read(ref m_CheckVersionLocker) == 0)
                {
                    return false;
                }
                return true;
            }
        }

        //获取版本获取对象
        public IVersionData VersionData
        {
            get
            {
                return m_versionData;
            }
        }
        /// <summary>
        /// Starts as the caller's list; Check replaces it with the reconciled list that is
        /// reported, saved and used for icon downloads.
        /// </summary>
        private List<PluginVersionModel> m_pluginList;
        //获取Plugin的数据

        public List<PluginVersionModel> PluginVersionModels
        {
            get
            {
                return m_PluginVersionModellist;
            }
        }
        private IVersionData m_versionData;
        /// <summary>
        /// Null until the first Check; afterwards it holds the stored records left once invalid and
        /// duplicate ones are removed.
        /// </summary>
        private List<PluginVersionModel> m_PluginVersionModellist;

        #region Construction

        public PluginCheckVersion(IVersionData versionData, List<PluginVersionModel> pluginList)
        {
            m_versionData = versionData;
            m_pluginList = pluginList;
            if (pluginList != null)
            {
                // Size of the caller's list at construction; Check compares it with the size it
                // finds to decide whether to save.
                currentCount = pluginList.Count;
            }
        }
        #endregion

        #region Method

        #region 检查版本
        /// <summary>
        /// 检查版本
        /// 从本地JSON中读取插件信息，过滤错误和重复的数据，与插件列表比较版本，并通知检查结果。
        /// </summary>

        public void Check()
        {
            //请求服务器进行版本验证
            // Tested and set in one step, so CheckVersionIsRunning reports true for the whole
            // check and a second caller returns; always cleared in finally, even after a failure.
            if (Interlocked.CompareExchange(ref m_CheckVersionLocker, 1, 0) == 0)
            {
                try
                {
                    // The cast below requires the returned object to be a
                    // List<PluginVersionModel>; any other type throws and ends in the catch block
                    // with LogException status.
                    object versionObject = VersionData.GetData(); //通过接口读取  获取本地JSON中的数据。
                    m_PluginVersionModellist = new List<PluginVersionModel>(); //初始化本地数据
                    //json数据转换成对象
                    if (versionObject != null)
                    {
                        m_PluginVersionModellist = (List<PluginVersionModel>)versionObject;
                        // The Checking event carries the full stored list, before invalid and
                        // duplicate records are removed.
                        FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(CheckVersionStatus.Checking, PluginVersionModels));

                        // A record counts as invalid when any one of the five required fields is
                        // null or empty.
                        var errorplugin = m_PluginVersionModellist.Where(n => (string.IsNullOrEmpty(n.PluginID) || string.IsNullOrEmpty(n.VersionName) || string.IsNullOrEmpty(n.downloadUrl) || string.IsNullOrEmpty(n.downloadMD5)) || string.IsNullOrEmpty(n.PluginAssemblyName));

                        if (errorplugin != null && errorplugin.Count() > 0)
                        {
                            FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(CheckVersionStatus.DataErrorException, errorplugin));
                            // Invalid records are removed before the duplicate check, so they
                            // never count toward a duplicate group.
                            m_PluginVersionModellist = m_PluginVersionModellist.Except(errorplugin).ToList();
                        }

                        // Every record in a group that shares a PluginID is removed, not only the
                        // extra ones: two records with ID "A" are both reported and both dropped.
                        // The grouping compares IDs case-sensitively.
                        var duplicateplugin = m_PluginVersionModellist.GroupBy(n => n.PluginID).Where(n => n.Count() > 1).SelectMany(n => n);

                        if (duplicateplugin != null && duplicateplugin.Count() > 0)
                        {
                            FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(CheckVersionStatus.PluginDataDuplicateException, duplicateplugin));
                            m_PluginVersionModellist = m_PluginVersionModellist.Except(duplicateplugin).ToList();
                        }

                        //带参数下载没有取到PluginList, 从本地JSON中取值
                        if (m_pluginList != null && m_pluginList.Count > 0)
                        {
                            // The size is captured before Intersect and Merge change the list, for
                            // the comparison with currentCount below.
                            int count = m_pluginList.Count;
                            // Keeps only caller entries whose PluginID appears among the stored
                            // records, compared case-sensitively, with at most one entry per ID.
                            m_pluginList = m_pluginList.Intersect(m_PluginVersionModellist, Equality<PluginVersionModel>.CreateComparer(p => p.PluginID)).ToList();
                            // Appends stored records whose IDs are not yet present. With caller
                            // {A,B,C} and stored {A,D}, Intersect leaves {A} and Merge gives
                            // {A,D}.
                            m_pluginList = m_pluginList.Merge(m_PluginVersionModellist, Equality<PluginVersionModel>.CreateComparer(p => p.PluginID));

                            foreach (var item in m_pluginList)
                            {
                                // The intersection guarantees that a stored record with this ID
                                // exists. For entries added by Merge, the record found is the
                                // entry itself, so the versions are equal and no update is
                                // flagged.
                                var storedRecord = m_PluginVersionModellist.FirstOrDefault(n => n.PluginID.Equals(item.PluginID, StringComparison.CurrentCultureIgnoreCase));
                                // True only when the stored version is strictly newer than the
                                // version on the list entry.
                                if (CompareVersionCode(storedRecord.Version, item.Version))
                                {
                                    item.haveNewVersion = true;
                                    HasUpdate = true;
                                    NeedSave = false;
                                }
                            }

                            // The list is saved when the caller's list no longer has the size it
                            // had at construction.
                            if (currentCount != count)
                            {
                                NeedSave = true;
                            }
                        }
                        else if (m_PluginVersionModellist.Count > 0)
                        {
                            // With no caller list, the stored records become the working list and
                            // are saved back.
                            m_pluginList = m_PluginVersionModellist;
                            NeedSave = true;
                        }


                        if (NeedSave)
                        {
                            // The save is started on a separate task and not awaited, so its
                            // exceptions never reach the catch block below.
                            Task.Factory.StartNew(() => { VersionData.UpdateData(m_pluginList); });
                        }


                        // 下载Icon 图片
                        DownloadIcon();

                        // This method only ever sets HasUpdate to true and never clears it, so a
                        // later Check on the same instance still reports ExistsNewVersion.
                        if (HasUpdate)
                        {
                            FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(CheckVersionStatus.ExistsNewVersion, ConvertPluginVersionModel2PluginInfo(m_pluginList)));
                        }
                        else
                        {
                            FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(CheckVersionStatus.IsLatestVersion, ConvertPluginVersionModel2PluginInfo(m_pluginList)));
                        }
                    }
                    else
                    {
                        // When the store returns nothing, m_pluginList stays as it was (the
                        // caller's list or null) and is reported as up to date.
                        DownloadIcon();
                        FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(CheckVersionStatus.IsLatestVersion, ConvertPluginVersionModel2PluginInfo(m_pluginList)));
                    }

                }
                catch (Exception ex)
                {

                    // This status is kept when the working list already has entries, or when the
                    // exception matches none of the cases below.
                    CheckVersionStatus status = CheckVersionStatus.LogException;

                    //如果下载到数据，则认为版本是最新，不做其他处理
                    if (m_pluginList != null && m_pluginList.Count() > 0)
                    {
                    }
                    else
                    {
                        //网络添加
                        WebException webException = null;
                        // A WebException wrapped as the inner exception is taken first; the outer
                        // exception is checked only if none is found there.
                        if (ex.InnerException != null && ex.InnerException is WebException)
                        {
                            webException = (WebException)ex.InnerException;
                        }

                        if (webException == null && ex is WebException)
                        {
                            webException = (WebException)ex;
                        }

                        if (webException != null)
                        {
                            // Only these four failure statuses are reported as network errors; any
                            // other WebException status keeps LogException.
                            if (webException.Status == WebExceptionStatus.ConnectFailure || webException.Status == WebExceptionStatus.ConnectionClosed || webException.Status == WebExceptionStatus.Timeout || webException.Status == WebExceptionStatus.NameResolutionFailure)
                            {
                                status = CheckVersionStatus.NetworkException;
                            }

                        }
                        else if (ex is SocketException)
                        {
                            status = CheckVersionStatus.NetworkException;
                        }
                        else if (ex is EndpointNotFoundException || ex is CommunicationException || ex is TimeoutException)
                        {
                            // Service-communication failures and timeouts get their own status,
                            // separate from socket and web failures.
                            status = CheckVersionStatus.WCFException;
                        }

                    }
                    // A null m_pluginList is reported as an empty PluginInfo list.
                    FireCheckVersionStatusChangedEvent(this, new CheckVersionEventArgs(status, ConvertPluginVersionModel2PluginInfo(m_pluginList)));
                    LogHelper.LogInstance.Error(string.Format("MitaTo.UpdateVersion.VersionCheck.CheckPluginVersion.Check Exception: Status {0}", status.ToString()), ex);
                }
                finally
                {
                    // Releasing the lock here lets the next Check run, whether this one succeeded
                    // or threw.
                    Interlocked.Exchange(ref m_CheckVersionLocker, 0);
                }
            }

        }
        #endregion



        #region Helper
        /// <summary>
        /// 转换数据对象
        /// </summary>
        /// <param name="versionModelList"></param>
        /// <returns></returns>
        public List<PluginInfo> ConvertPluginVersionModel2PluginInfo(List<PluginVersionModel> versionModelList)
        {
            List<PluginInfo> list = new List<PluginInfo>();
            // Null or empty input gives an empty list, never null.
            if (versionModelList != null && versionModelList.Count > 0)
            {
                foreach (var item in versionModelList)
                {
                    list.Add(ConvertPluginVersionModel2PluginInfo(item));
                }
            }
            return list;
        }


        /// <summary>
        /// 根据PluginInfo查找对应的PluginVersionModel
        /// </summary>
        /// <param name="pluginInfo"></param>
        /// <returns></returns>
        public PluginVersionModel FindPluginVersionModelByPluginInfo(PluginInfo pluginInfo)
        {
            if (PluginVersionModels != null)
            {
                // IDs are matched ignoring case. The result is null when there is no match, or
                // when no Check has run yet and the list is still null.
                return PluginVersionModels.FirstOrDefault(n => n.PluginID.Equals(pluginInfo.PluginID, StringComparison.CurrentCultureIgnoreCase));
            }
            return null;
        }

        /// <summary>
        /// 当安装完成之后 更新数据状态
        /// </summary>
        /// <param name="pluginInfo"></param>
        public void UpdateDataAfterInstallSuccess(PluginInfo pluginInfo)
        {
            // Both lookups ignore case, unlike the intersect and merge in Check. With no stored
            // record for the ID, the list entry itself is marked installed and saved.
            PluginVersionModel item = m_pluginList.FirstOrDefault(n => n.PluginID.Equals(pluginInfo.PluginID, StringComparison.CurrentCultureIgnoreCase));
            // Falls back to the list entry when no stored record has this ID, so both variables
            // then point to the same object.
            PluginVersionModel storedRecord = m_PluginVersionModellist.FirstOrDefault(n => n.PluginID.Equals(pluginInfo.PluginID, StringComparison.CurrentCultureIgnoreCase)) ?? item;
            //更新安装状态
            storedRecord.Install = true;
            storedRecord.haveNewVersion = false;
            pluginInfo.Install = true;
            pluginInfo.haveNewVersion = false;

            // Clone reads every writable property from storedRecord and writes it onto item, so
            // the entry saved below carries the stored record's values, including the Install
            // flags just set.
            Clone(item, storedRecord);
            //再更新JSON数据
            Task.Factory.StartNew(() => { VersionData.UpdateData(m_pluginList); });

        }

        /// <summary>
        /// 触发变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FireCheckVersionStatusChangedEvent(object sender, CheckVersionEventArgs e)
        {
            if (OnCheckVersionStatusChanged != null)
            {
                // Handlers run synchronously on the calling thread. During Check they run inside
                // its try block, so an exception from a handler ends up in the catch block.
                OnCheckVersionStatusChanged(sender, e);
            }
        }

        private PluginInfo ConvertPluginVersionModel2PluginInfo(PluginVersionModel model)
        {
            // PluginName is taken from VersionName. The assembly path is
            // PluginsPath/PluginID/PluginAssemblyName; for ID "p1" and assembly "p1.dll" it ends
            // in p1 then p1.dll.
            return new PluginInfo()
            {
                PluginID = model.PluginID,
                PluginName = model.VersionName,
                Version = model.Version,
                PluginDownloadUrl = model.downloadUrl,
                PluginAssemblyName = model.PluginAssemblyName,
                PluginFullAssemblyPath = System.IO.Path.Combine(ApplcationClass.PluginsPath, model.PluginID, model.PluginAssemblyName),
                PluginIconPath = model.PluginIconPath,
                Bits = model.Bits,
                Description = model.Description,
                Install = model.Install,
                haveNewVersion = model.haveNewVersion
            };

        }

        private void Clone<T>(T source, T target)
        where T : class
        {
            // Both property arrays come from the runtime type of source, including non-public
            // properties, and each value is read from target through that type.
            Type modelType = source.GetType();

            var sourceProps = modelType.GetProperties(System.Reflection.BindingFlags.Instance |
                                                System.Reflection.BindingFlags.Public |
                                                System.Reflection.BindingFlags.NonPublic);

            System.Reflection.PropertyInfo propertyInfo = null;
            PropertyInfo[] propertyInfos = modelType.GetProperties(System.Reflection.BindingFlags.Instance |
                                              System.Reflection.BindingFlags.Public |
                                              System.Reflection.BindingFlags.NonPublic);
            foreach (var item in sourceProps)
            {
                // Because both arrays describe the same type, each property matches itself by
                // name.
                propertyInfo = propertyInfos.FirstOrDefault(n => n.Name.Equals(item.Name));

                if (propertyInfo != null && item.CanWrite)
                {
                    // The value is read from target and written to source, so source ends up with
                    // target's values.
                    item.SetValue(source, propertyInfo.GetValue(target, null), null);
                }
            }
        }


        /// <summary>
        /// Returns true when the first dotted version is greater than the second.
        /// </summary>
        private bool CompareVersionCode(string serverVersionCode, string localVersionCode)
        {
            if (!string.IsNullOrEmpty(serverVersionCode) && !string.IsNullOrEmpty(localVersionCode))
            {
                string[] str_ver = serverVersionCode.Split('.');
                string[] str_local = localVersionCode.Split('.');
                int leng_ver = str_ver.Length;
                int len_local = str_local.Length;
                // A part that does not parse as an integer counts as 0, so "1.a" compares like
                // "1.0".
                int[] ver_arr = Array.ConvertAll(str_ver, s => { int val = 0; int.TryParse(s, out val); return val; } );
                int[] local_arr = Array.ConvertAll(str_local, s => { int val = 0; int.TryParse(s, out val); return val; });

                // Only the parts that both versions have are compared first; the first differing
                // part decides. For "1.2.10" against "1.2.9", 10 > 9 gives true.
                int len = leng_ver > len_local ? len_local : leng_ver;

                for (int i = 0; i < len; i++)
                {
                    if (ver_arr[i] > local_arr[i])
                    {
                        return true;
                    }
                    else if (ver_arr[i] < local_arr[i])
                    {
                        return false;
                    }
                }
                if (leng_ver > len_local)
                {
                    int val = 0;
                    for (int i = len_local; i < leng_ver; i++)
                    {
                        val = val + ver_arr[i];
                    }

                    if (val > 0)
                    {
                        return true;
                    }

                }
            }
            // Reached when either string is null or empty, or when the versions compare as equal
            // or the first is lower.
            return false;
        }

        /// <summary>
        /// 得下载PluginIcon
        /// </summary>
        private void DownloadIcon()
        {
            // The method returns at once; the loop below works on whatever m_pluginList holds when
            // the task runs.
            Task.Factory.StartNew(() =>
            {
                // Runs on a background thread. An icon is requested only when no file with the
                // URL's last path segment exists in the icon folder; an entry without one is passed over.
                foreach (var item in m_pluginList)
                {
                    if (string.IsNullOrEmpty(item.PluginIconPath))
                        continue;
                    // The local file name is the last segment of the icon URL, and the download is
                    // skipped when a file with that name already exists.
                    var icon = IconNameAnalyze(item.PluginIconPath);
                    var path = Path.Combine(ApplcationClass.PluginsIconFolderPath, icon);
                    if (!File.Exists(path))
                    {
                        PluginVersionModel model = new PluginVersionModel();
                        model.downloadUrl = item.PluginIconPath;
                        model.saveLocalPath = ApplcationClass.PluginsIconFolderPath;
                        model.downloadFileName = icon;
                        model.PluginID = item.PluginID;
                        // The icon request carries an empty MD5, unlike plugin records, which must
                        // have one to pass validation in Check.
                        model.downloadMD5 = string.Empty;
                        MitaTo.UpdateVersion.Plugin.PluginIconDownload.Instance.DownloadPlugIcon(model);
                    }

                }

            });

        }
        /// <summary>
        ///从URL中analyze出来文件名
        /// </summary>
        /// <param name="iconPath"></param>
        /// <returns></returns>
        private string IconNameAnalyze(string iconPath)
        {
            // Splits on both backslash and forward slash, so "a/b\\c.png" gives "c.png".
            string[] pathParts = Regex.Split(iconPath, @"\\|/");
            if (pathParts != null && pathParts.Length > 0)
            {
                return pathParts[pathParts.Length - 1];
            }
            else
                return iconPath;
        }
        #endregion

        #endregion

    }


    /// <summary>
    /// list 扩展, 过滤重复
    /// </summary>
    public static class ListExtensions
    {
        public static List<T> Merge<T>(this List<T> source, List<T> target, IEqualityComparer<T> comparer)
        {
            // Appends each target element whose key is not already in source, once per key. The
            // source list is changed in place and returned.
            source.AddRange(target.Except(source, comparer));
            return source;
        }
    }

    /// <summary>
    /// 创建IEqualityComparer,用于List 去重
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class Equality<T>
    {
        public static IEqualityComparer<T> CreateComparer<V>(Func<T, V> keySelector)
        {
            // Keys are compared with the default comparer for V; for string keys that is ordinal
            // and case-sensitive.
            return new CommonEqualityComparer<V>(keySelector);
        }

        public static IEqualityComparer<T> CreateComparer<V>(
            Func<T, V> keySelector, IEqualityComparer<V> comparer)
        {
            return new CommonEqualityComparer<V>(keySelector, comparer);
        }

        private class CommonEqualityComparer<V> : IEqualityComparer<T>
        {
            private Func<T, V> keySelector;
            private IEqualityComparer<V> comparer;
            public CommonEqualityComparer(Func<T, V> keySelector, IEqualityComparer<V> comparer)
            {
                this.keySelector = keySelector;
                this.comparer = comparer;
            }
            public CommonEqualityComparer(Func<T, V> keySelector)
                : this(keySelector, EqualityComparer<V>.Default)
            {
            }

            public bool Equals(T x, T y)
            {
                // Two objects are equal when their selected keys are equal under the key comparer.
                return comparer.Equals(keySelector(x), keySelector(y));
            }

            public int GetHashCode(T obj)
            {
                // The hash is taken from the same key with the same comparer, which keeps it
                // consistent with Equals for the hash-based Intersect and Except.
                return comparer.GetHashCode(keySelector(obj));
            }
        }
    }
}
