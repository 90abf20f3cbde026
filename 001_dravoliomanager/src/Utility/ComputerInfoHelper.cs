/*
 * Reads hardware identifiers through WMI and keeps a random per-machine id in the registry. The
 * board serial, processor id and BIOS UUID all go through GetHardWareInfo, which returns an empty
 * string instead of throwing. GetCpuId and GetMacAddress query WMI directly with no catch, so WMI
 * errors reach the caller. GetDravolioRegId creates the id on its first successful call and reads
 * the stored value back after that.
 */
using Microsoft.Win32;
using System;
using System.Management;

namespace dravolio_manager.Utility
{
    public static class ComputerInfoHelper
    {
        /// <summary>
        /// 获取主板序列号
        /// </summary>
        /// <returns></returns>
        public static string GetSerialNumber()
        {
            // Uses the default WMI class Win32_BaseBoard.
            return GetHardWareInfo("SerialNumber");
        }

        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetProcessorId()
        {
            return GetHardWareInfo("ProcessorId", "Win32_Processor");
        }

        /// <summary>
        /// 获取BIOS UUID序列
        /// </summary>
        /// <returns></returns>
        public static string GetBiosId()
        {
            return GetHardWareInfo("UUID", "Win32_ComputerSystemProduct");
        }

        /// <summary>
        /// 通过ManagementClass .GetInstance()
        /// </summary>
        /// <returns></returns>
        public static string GetCpuId()
        {
            // Takes the ProcessorId of the first processor instance only, so later processors are
            // ignored; returns "" when there are no instances.
            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            String strCpuID = "";
            foreach (ManagementObject mo in moc)
            {
                strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                break;
            }
            return strCpuID;
        }

        /// <summary>
        /// 第一个启用IP的网卡的mac地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            string mac = "";
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // Only the first adapter with IPEnabled true counts, in the order WMI lists them;
                // returns "" when none qualifies.
                if ((bool)mo["IPEnabled"] == true)
                {
                    mac = mo["MacAddress"].ToString();
                    mo.Dispose();
                    return mac;
                }
            }
            return mac;
        }

        /// <summary>
        /// Checks the key against the class's property definitions first, so an unknown name
        /// returns "" without reading instances; for a known key it returns the first instance's
        /// value. Any failure, including a null property value, ends in the catch and gives "".
        /// </summary>
        private static string GetHardWareInfo(string key, string typePath = "Win32_BaseBoard")
        {
            try
            {
                ManagementClass managementClass = new ManagementClass(typePath);

                ManagementObjectCollection moc = managementClass.GetInstances();

                var Properties_Info = managementClass.Properties;

                foreach (PropertyData PrdificationNoName in Properties_Info)
                { 
                    if (PrdificationNoName.Name == key)
                    {
                        foreach (ManagementObject PrdificationNoValue in moc)
                        {
                            return PrdificationNoValue.Properties[PrdificationNoName.Name].Value.ToString();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {

            }
            return string.Empty;
        }


        /// <summary>
        /// DravoLio Studio RegId
        /// </summary>
        /// <returns></returns>
        public static string GetDravolioRegId()
        {
            string regId = "";
            try
            {
                // Opens the key writable under HKEY_LOCAL_MACHINE; if this fails or the key is
                // absent, the exception is swallowed and "" is returned.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion" , true);
                // The first successful call stores a new GUID as a value on this key; later calls
                // return the stored value, so the id stays the same across runs while that value
                // exists.
                if (key.GetValue("DravoLio Studio RegId") == null)
                {
                    regId = Guid.NewGuid().ToString();
                    key.CreateSubKey("DravoLio Studio RegId");
                    key.SetValue("DravoLio Studio RegId", regId);
                }
                else
                {
                    regId = key.GetValue("DravoLio Studio RegId").ToString();
                }

            }
            catch
            {

            }

            return regId;
        }

    }
}
