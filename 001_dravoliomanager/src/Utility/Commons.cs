/*
 * Holds process-wide paths and settings, and works out the per-user folders from the user of the
 * interactive session. GetCurrentUser asks Terminal Services for the user name of this process's
 * session. UserAppdataDir puts that name into the roaming AppData path, and UserManageDic and
 * LicenseDirectory build on it, creating their folders when they are read. UserInfoJsonPath is set
 * from UserManageDic when the class is first used, so the first access to any member here may
 * create the manager folder. AppDirectory starts null, so ModuleDirectory stays empty until a
 * caller assigns an existing folder.
 */
using System;

namespace dravolio_manager.Utility
{
    public static class Commons
    {
        /// <summary>
        /// 用户程序的工作目录
        /// </summary>
        public static string AppDirectory = null;

        /// <summary>
        /// 用于保存启动参数
        /// </summary>
        public static string[] StartupArgs;

        /// <summary>
        /// Frees buffers allocated by WTSQuerySessionInformation; GetCurrentUser calls it only
        /// after a successful query.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pointer);

        [System.Runtime.InteropServices.DllImport("Wtsapi32.dll")]
        private static extern bool WTSQuerySessionInformation(
             IntPtr hServer, int sessionId, WTSInfoClass wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);
        /// <summary>
        /// Members take implicit values from 0 in declaration order, and those numbers tell the
        /// native API which information to return, so inserting or reordering members changes what
        /// is requested.
        /// </summary>
        public enum WTSInfoClass
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo
        }

        /// <summary>
        /// Falls back to "SYSTEM" when the query fails or yields an empty name, and to
        /// Environment.UserName only if the native call itself throws.
        /// </summary>
        public static string GetCurrentUser()
        {
            try
            {
                IntPtr buffer;
                uint strLen;
                // -1 is the native constant for the current session, so the query targets this
                // process's session on the local server (IntPtr.Zero).
                int sessionId = -1;
                string currentUser = "SYSTEM";
                // strLen counts bytes including the terminating null, so an empty name returns 1
                // and is treated as no user.
                if (WTSQuerySessionInformation(IntPtr.Zero, sessionId, WTSInfoClass.WTSUserName, out buffer, out strLen) && strLen > 1)
                {
                    currentUser = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(buffer);
                    WTSFreeMemory(buffer);
                }

                return currentUser;
            }
            catch
            {
                return Environment.UserName;
            }
        }

        /// <summary>
        /// 当前用户AppData
        /// </summary>
        private static string UserAppdataDir
        {
            get
            {
                string defaultValue = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                try
                {
                    string tagetAppdata = "";
                    // Example: "C:\Users\A\AppData\Roaming" splits into five segments; segment 2
                    // ("A") is replaced by the session user B, giving
                    // "C:\Users\B\AppData\Roaming".
                    string[] nodes = defaultValue.Split('\\');
                    // With fewer than three segments tagetAppdata stays "", and
                    // Directory.Exists("") is false, so the default path is returned.
                    if (nodes.Length >= 3 && !string.IsNullOrEmpty(nodes[2]))
                    {
                        nodes[2] = GetCurrentUser();
                        for (int i = 0; i < nodes.Length; i++)
                        {
                            tagetAppdata += nodes[i];
                            if (i != nodes.Length - 1)
                            {
                                tagetAppdata += "\\";
                            }
                        }
                    }

                    // The rebuilt path is used only if that folder already exists; otherwise the
                    // process's own AppData is kept.
                    if (System.IO.Directory.Exists(tagetAppdata))
                    {
                        return tagetAppdata;
                    }
                    else
                    {
                        return defaultValue;
                    }

                }
                catch
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// 用户管理器路径
        /// </summary>
        private static string UserManageDic
        {
            get
            {
                // The path passed in ends with a separator, so FullName keeps one at the end, and
                // UserInfoJsonPath depends on that when it appends the file name.
                System.IO.DirectoryInfo dravolioManagerFolder = new System.IO.DirectoryInfo(UserAppdataDir + "\\DravoLio-Studio\\Manager\\");

                if (!dravolioManagerFolder.Exists)
                {
                    dravolioManagerFolder.Create();
                }

                return dravolioManagerFolder.FullName;
            }
        }
        

        /// <summary>
        /// 模块目录
        /// </summary>
        public static string ModuleDirectory
        {
            get
            {
                string dic = "";
                // Directory.Exists(null) is false, so with AppDirectory unset this returns ""
                // rather than a relative path.
                if (System.IO.Directory.Exists(AppDirectory))
                {
                    dic = AppDirectory + "\\ebt\\lib";
                }
                return dic;
            }
        }

        public static string LicenseDirectory
        {
            get
            {
                // Sits beside the Manager folder, not inside it, and is created on any read that
                // finds it missing.
                string licenseDic = UserAppdataDir + "\\DravoLio-Studio\\ModuleLicense";

                if (!System.IO.Directory.Exists(licenseDic))
                {
                    System.IO.Directory.CreateDirectory(licenseDic);
                }

                return licenseDic;
            }
        }

        /// <summary>
        /// 记录上次登录账户
        /// </summary>
        public static string UserInfoJsonPath = UserManageDic + "User.json";

        /// <summary>
        /// 注册试用账户账号名称
        /// </summary>
        public static string TEST_ACCOUNT = "dravolio-probation-account";
        
        /// <summary>
        /// MaS官方网站
        /// </summary>
        public static string DravoLioWebSite = "https://www.portal.example";
        

        public static string DESKey = "<DES_KEY>";


    }

        
}
