/*
 * Holds the names of startup, project and studio files and folders, and works out the per-user
 * roaming application data folder. USER_APP_DATA_DIC reads the ApplicationData path and swaps its
 * user segment for the name that GetCurrentUser gets from the current Terminal Services session.
 * GetCurrentUser asks for that name through the native Wtsapi32 calls declared here. Failures
 * inside the try blocks return a fallback instead of throwing: the unaltered folder path,
 * "SYSTEM", or the process user name.
 */
using System;
using System.Runtime.InteropServices;

namespace DravoLio.Utilities.Commons
{
    public class EnvironmentConstants
    {
        /// <summary>
        /// Startup文件夹中，记录加载进行的KeyMap的json文件
        /// </summary>
        public const string DRAVOLIO_CONFIG_FILE = "Startup\\Config\\KeyMap.json";

        /// <summary>
        /// Startup文件夹中，记录所有按键映射信息的配置json文件（包括标准keymap文件和MaS新增的按键映射的集合）
        /// </summary>
        public const string DRAVOLIO_KEYMAP_FILE = "Startup\\Config\\DravoLioConfig.json";


        /// <summary>
        /// DravoLio7.Asset 存放于projectDir/data/文件夹下的资源列表文件
        /// </summary>
        public const string ASSETS_FILENAME = "assets.xml";

        /// <summary>
        /// DravoLio7.Manifest 存放于projectDir/config/文件夹下记录版本的配置文件，一般不会改变
        /// </summary>
        public const string MANIFEST_FILENAME = "manifest.xml";

        /// <summary>
        /// DravoLio7.Workspace 存放于projectDir/config/文件夹下记录工程布局和保存数据情况的配置文件
        /// </summary>
        public const string WORKSPACE_FILENAME = "workspace.xml";

        /// <summary>
        /// DravoLio7.PsnRunRecord 存放于projectDir/data/文件夹下的一个xml文件，这里面记录所有可视化输入、可视化运行的工作流的详细参数配置（这里是文件，不是文件夹）
        /// </summary>
        public const string PSNRUNRECORD_FILENAME = "psn-runrecord.xml";

        /// <summary>
        /// DravoLio7.Recent 存放于Roaming文件夹下，记录最近使用的工程的配置文件
        /// </summary>
        public const string RECENT_FILENAME = "recent.xml";

        /// <summary>
        /// DravoLio7. MaS工作目录下的Data子文件夹的名称
        /// </summary>
        public const string DIRECTORY_DATA_NAME = "data/";

        /// <summary>
        /// DravoLio7. MaS工作目录下的Config子文件夹的名称
        /// </summary>
        public const string DIRECTORY_CONFIG_NAME = "config/";

        /// <summary>
        /// DravoLio7. MaS工作目录下的Extensions子文件夹的名称
        /// </summary>
        public const string DIRECTORY_EXTENSIONS_NAME = "extensions/";

        /// <summary>
        /// DravoLio7. MaS工作目录下的Export子文件夹的名称
        /// </summary>
        public const string DIRECTORY_EXPORT_NAME = "\\export";

        /// <summary>
        /// DravoLio7. MaS工作目录下的Report子文件夹的名称
        /// </summary>
        public const string DIRECTORY_REPORT_NAME = "\\report";

        /// <summary>
        /// DravoLio.Studio文件夹
        /// </summary>
        public const string DRAVOLIO_STUDIO_FOLDER = "\\DravoLio-Studio\\";

        /// <summary>
        /// DravoLio.Studio文件夹下配置文件名：dravolio-config.json
        /// </summary>
        public const string DRAVOLIO_STUDIO_CONFIG_FILENAME = "dravolio-config.json";

        /// <summary>
        /// DravoLio.Studio文件夹下配置文件名：keymap.json
        /// </summary>
        public const string DRAVOLIO_STUDIO_KEYMAP_FILENAME = "keymap.json";

        /// <summary>
        /// The members are numbered 0 to 24 in declaration order, and the value is passed to
        /// WTSQuerySessionInformation as the info class, so the order must not change; WTSUserName
        /// is 5.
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
        /// Releases a buffer that WTSQuerySessionInformation allocated.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
        private static extern void WTSFreeMemory(IntPtr pointer);
        /// <summary>
        /// Passing IntPtr.Zero as the server handle targets the local server; the data comes back
        /// in a native buffer that the caller must free.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
        private static extern bool WTSQuerySessionInformation(
            IntPtr hServer, 
            int sessionId, 
            WTSInfoClass wtsInfoClass, 
            out IntPtr ppBuffer, 
            out uint pBytesReturned);

        /// <summary>
        /// Returns the user name of the current session. It returns "SYSTEM" when the query fails
        /// or gives back nothing, and the process user name if the call throws, for example when
        /// the native library cannot be loaded.
        /// </summary>
        public static string GetCurrentUser()
        {
            try
            {
                // 当前会话
                int sessionId = -1;
                string username = "SYSTEM";

                // More than one byte must come back, since a lone terminator would be an empty
                // name; the name is then read as ANSI text.
                if (WTSQuerySessionInformation(IntPtr.Zero, sessionId, WTSInfoClass.WTSUserName, out IntPtr buffer, out uint bytesReturned) && bytesReturned > 1)
                {
                    // 获取会话中的用户名
                    username = Marshal.PtrToStringAnsi(buffer);

                    // The buffer is freed only after the string has been copied out of it.
                    WTSFreeMemory(buffer);
                }
                return username;
            }
            catch
            {
                return Environment.UserName;
            }
        }

        /// <summary>
        /// Rebuilds the roaming AppData path with the session user in place of the third path
        /// segment, and returns it only if that folder exists. Otherwise, or on any exception, the
        /// unaltered path is returned.
        /// </summary>
        public static string USER_APP_DATA_DIC
        {
            get
            {
                string userDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                try
                {
                    string fixedUserDataDir = "";
                    string[] userDataDirSplitList = userDataDir.Split('\\');
                    // For "C:\Users\a\AppData\Roaming" the split gives C:, Users, a, AppData,
                    // Roaming, and index 2 is the user segment; shorter paths leave
                    // fixedUserDataDir empty.
                    if(userDataDirSplitList.Length >= 3 && !string.IsNullOrEmpty(userDataDirSplitList[2]))
                    {
                        userDataDirSplitList[2] = GetCurrentUser();

                        // Rejoins the segments with a backslash between each pair and none at the
                        // end.
                        for (var i = 0; i < userDataDirSplitList.Length; i++)
                        {
                            fixedUserDataDir += userDataDirSplitList[i];
                            if (i != userDataDirSplitList.Length - 1)
                            {
                                fixedUserDataDir += "\\";
                            }
                        }
                    }
                    // Directory.Exists is false for the empty string, so a path that was never
                    // rebuilt falls through to the original.
                    if(System.IO.Directory.Exists(fixedUserDataDir)) 
                    { 
                        return fixedUserDataDir; 
                    }
                    else
                    {
                        return userDataDir;
                    }
                }
                catch
                {
                    return userDataDir;
                }
            }
        }
    }
}
