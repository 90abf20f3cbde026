/*
 * Finds an installed program's folder from the default value of a registry key under
 * HKEY_LOCAL_MACHINE.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace dravolio_manager.Utility
{
    public static class RegeditHelper
    {
        /// <summary>  
        /// 通过注册表读取本机已安装程序的目录
        /// </summary>
        /// <returns></returns>  
        public static string FindAppPath(string regeditPath)
        {
            string result = null;
            try
            {
                //默认值的名称
                string path = string.Empty;
                //获取当前注册表项目    
                RegistryKey rk = Registry.LocalMachine;
                //获取指定的注册表项下的子项
                RegistryKey rkZC = rk.OpenSubKey(regeditPath, false);
                //获取子项的默认值
                object obj = rkZC.GetValue(path);
                //获取当前指定子项下的键的值得类型
                RegistryValueKind regKind = rkZC.GetValueKind(path);
                //如果读取到的是String类型数据则获取并转换为String类型  
                if (regKind == RegistryValueKind.String)
                {
                    // Only a string value that names an existing file counts: "C:\Apps\tool.exe"
                    // gives "C:\Apps". An ExpandString value, a missing file, or a missing key
                    // (rkZC is null, so the call throws and is caught) all give null.
                    if (File.Exists(obj.ToString()))
                    {
                        result = Path.GetDirectoryName(obj.ToString());
                    }
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }
}
