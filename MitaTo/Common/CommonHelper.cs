using System;
using System.Reflection;

namespace MitaTo.Common
{
    public class CommonHelper
    {
        /// <summary>
        ///获取程序集的版本  直接返回，不做异常处理
        /// </summary>
        public static string GetCurrentVersion()
        {
            // Yields "MitaTo V" followed by the four-part assembly version.
            return "MitaTo V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Plain concatenation with no separator added, so the header and path must join as given.
        /// </summary>
        public static string VersionDownloadUrlAnalysis(string path)
        {
            return ApplcationClass.VersionDownloadUrlHeader + path;
        }
    }
}
