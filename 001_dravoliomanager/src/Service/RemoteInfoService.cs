/*
 * Builds JSON requests of the form {params: {...}} that name a request_method, posts them to one
 * server URL and returns the response body as a string. A single eagerly created instance serves
 * all callers. Version info and the user agreement are cached after the first non-empty answer,
 * while module and update lookups are sent again on every call. User name, local account and
 * version values are read from other helpers at call time, but the hardware identifiers are read
 * once, when the type initializes.
 */
using dravolio_manager.Language.MainWindow;
using dravolio_manager.Services;
using dravolio_manager.Utility;
using dravolio_manager.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;

namespace dravolio_manager.Service
{
    public class RemoteInfoService : IRemoteInfoService
    {
        /// <summary>
        /// Created during type initialization; the private constructor keeps it the only instance.
        /// </summary>
        internal static readonly RemoteInfoService instance = new RemoteInfoService();
        private RemoteInfoService()
        {
        }

        private String remoteVersionInfoJson = null;
        private String updateInfoJson = null;
        private String userAgreement = null;

        /// <summary>
        /// Read once from the ServerUrl app setting, with a built-in fallback when that key is
        /// absent.
        /// </summary>
        public static string DefaultUrl = System.Configuration.ConfigurationManager.AppSettings["ServerUrl"] ?? "https://www.vendor.example/dravolio-request";
        public static string PostKey = "YOUR_POST_KEY";

        public static string get_module_info = "get_module_info";
        public static string update_dravolio = "update_dravolio";
        public static string get_remote_version_info = "get_remote_version_info";
        public static string check_manager_version = "check_manager_version";
        public static string get_user_agreement = "get_user_agreement";
        public static string get_license = "get_license";

        /// <summary>
        /// Static initializers run once, in textual order, the first time the type is touched, so
        /// these hardware queries run at that moment.
        /// </summary>
        public static string SerialId = ComputerInfoHelper.GetSerialNumber();
        public static string BiosId = ComputerInfoHelper.GetBiosId();
        public static string CpuId = ComputerInfoHelper.GetCpuId();
        public static string MacAddress = ComputerInfoHelper.GetMacAddress();
        public static string DravolioRegId = ComputerInfoHelper.GetDravolioRegId();



        public static RemoteInfoService GetInstance()
        {
            return instance;
        }

        public string CheckManagerVersion()
        {
            JObject requestObj = new JObject();

            JObject paramsObj = new JObject();
            paramsObj["request_method"] = check_manager_version;
            // Sends both the executing assembly's version and the entry assembly's file version,
            // so the server receives each.
            paramsObj["manager_version"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            paramsObj["manager_releaseLine"] = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;

            requestObj.Add("params", paramsObj);

            // Indented formatting changes only the whitespace of the posted body, not its content.
            HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(DefaultUrl, JsonConvert.SerializeObject(requestObj, Newtonsoft.Json.Formatting.Indented));

            return HttpRequestHelper.GetResponseString(response);
        }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <returns></returns>
        public string GetRemoteVersionInfoJson()
        {
            // A null or empty cached string sends the request again, so an empty reply is never
            // kept.
            if (String.IsNullOrEmpty(remoteVersionInfoJson))
            {
                JObject requestObj = new JObject();

                JObject paramsObj = new JObject();
                paramsObj["request_method"] = get_remote_version_info;
                paramsObj["dravolio_releaseLine"] = VersionHelper.GetAppReleaseLine();

                requestObj.Add("params", paramsObj);

                HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(DefaultUrl, JsonConvert.SerializeObject(requestObj, Newtonsoft.Json.Formatting.Indented));

                remoteVersionInfoJson = HttpRequestHelper.GetResponseString(response);
            }
           

            return remoteVersionInfoJson;
        }

        public string GetModulesInfoJson()
        {
            JObject requestObj = new JObject();

            JObject paramsObj = new JObject();
            paramsObj["key"] = PostKey;
            paramsObj["request_method"] = get_module_info;
            paramsObj["user_name"] = ViewModelLocator.GetInstance().UserCenter.UserName;
            paramsObj["system_user_name"] = Commons.GetCurrentUser();
            paramsObj["dravolio_version"] = VersionHelper.GetAppVersion();
            paramsObj["dravolio_releaseLine"] = VersionHelper.GetAppReleaseLine();

            paramsObj["manager_version"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            paramsObj["manager_releaseLine"] = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;

            requestObj.Add("params", paramsObj);

            HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(DefaultUrl, JsonConvert.SerializeObject(requestObj, Newtonsoft.Json.Formatting.Indented));

            return HttpRequestHelper.GetResponseString(response);
        }

        public string GetUpdateInfoJson(String[] modules)
        {
            JObject requestObj = new JObject();

            JObject paramsObj = new JObject();
            paramsObj["key"] = PostKey;
            paramsObj["request_method"] = update_dravolio;
            paramsObj["user_name"] = ViewModelLocator.GetInstance().UserCenter.UserName;
            paramsObj["system_user_name"] = Commons.GetCurrentUser();
            paramsObj["current_dravolio_version"] = VersionHelper.GetAppVersion();
            paramsObj["current_dravolio_releaseLine"] = VersionHelper.GetAppReleaseLine();

            paramsObj["manager_version"] = VersionHelper.GetManagerVersion();
            paramsObj["manager_releaseLine"] = VersionHelper.GetManagerReleaseLine();

            // The keys go out as a JSON array, such as [app, A, B] when StateManager has found
            // module folders A and B.
            paramsObj["module_keys"] = new JArray(modules);

            requestObj.Add("params", paramsObj);

            HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(DefaultUrl, JsonConvert.SerializeObject(requestObj, Newtonsoft.Json.Formatting.Indented));

            return HttpRequestHelper.GetResponseString(response);
        }

        public string GetUserAgreement()
        {
            if (string.IsNullOrEmpty(userAgreement))
            {
                JObject requestObj = new JObject();

                JObject paramsObj = new JObject();
                paramsObj["key"] = PostKey;
                paramsObj["request_method"] = get_user_agreement;

                requestObj.Add("params", paramsObj);

                HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(DefaultUrl, JsonConvert.SerializeObject(requestObj, Newtonsoft.Json.Formatting.Indented));

                // Only result.agreement is kept; if parsing or that lookup throws, the exception
                // reaches the caller and nothing is cached.
                userAgreement = ((JObject)JObject.Parse(HttpRequestHelper.GetResponseString(response))["result"])["agreement"].Value<string>();
            }

            return userAgreement;
        }
    }
}
