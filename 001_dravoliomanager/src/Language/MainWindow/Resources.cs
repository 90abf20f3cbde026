using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
namespace dravolio_manager.Language.MainWindow
{
	// Classe di risorse fortemente tipizzata, per la ricerca di stringhe localizzate e così via.
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode]
	public class Resources
	{
		// Fields

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		public static string Active
		{
			get
			{
				return Resources.ResourceManager.GetString("Active", Resources.resourceCulture);
			}
		}

		public static string Agree
		{
			get
			{
				return Resources.ResourceManager.GetString("Agree", Resources.resourceCulture);
			}
		}

		public static string CloseDravolioWarning
		{
			get
			{
				return Resources.ResourceManager.GetString("CloseDravolioWarning", Resources.resourceCulture);
			}
		}

		public static string ConnectFailed
		{
			get
			{
				return Resources.ResourceManager.GetString("ConnectFailed", Resources.resourceCulture);
			}
		}

		public static string DecompressEnd
		{
			get
			{
				return Resources.ResourceManager.GetString("DecompressEnd", Resources.resourceCulture);
			}
		}

		public static string DecompressFail
		{
			get
			{
				return Resources.ResourceManager.GetString("DecompressFail", Resources.resourceCulture);
			}
		}

		public static string DecompressStart
		{
			get
			{
				return Resources.ResourceManager.GetString("DecompressStart", Resources.resourceCulture);
			}
		}

		public static string Download
		{
			get
			{
				return Resources.ResourceManager.GetString("Download", Resources.resourceCulture);
			}
		}

		public static string DownloadComplete
		{
			get
			{
				return Resources.ResourceManager.GetString("DownloadComplete", Resources.resourceCulture);
			}
		}

		public static string DownloadFail
		{
			get
			{
				return Resources.ResourceManager.GetString("DownloadFail", Resources.resourceCulture);
			}
		}

		public static string FindDravolioFail
		{
			get
			{
				return Resources.ResourceManager.GetString("FindDravolioFail", Resources.resourceCulture);
			}
		}

		public static string GetModuleInfoFailed
		{
			get
			{
				return Resources.ResourceManager.GetString("GetModuleInfoFailed", Resources.resourceCulture);
			}
		}

		public static string GetUpdateInfoFailed
		{
			get
			{
				return Resources.ResourceManager.GetString("GetUpdateInfoFailed", Resources.resourceCulture);
			}
		}

		public static string HardInfoError
		{
			get
			{
				return Resources.ResourceManager.GetString("HardInfoError", Resources.resourceCulture);
			}
		}

		public static string HasDownloaded
		{
			get
			{
				return Resources.ResourceManager.GetString("HasDownloaded", Resources.resourceCulture);
			}
		}

		public static string Install
		{
			get
			{
				return Resources.ResourceManager.GetString("Install", Resources.resourceCulture);
			}
		}

		public static string Installed
		{
			get
			{
				return Resources.ResourceManager.GetString("Installed", Resources.resourceCulture);
			}
		}

		public static string LoginFailed
		{
			get
			{
				return Resources.ResourceManager.GetString("LoginFailed", Resources.resourceCulture);
			}
		}

		public static string Module
		{
			get
			{
				return Resources.ResourceManager.GetString("Module", Resources.resourceCulture);
			}
		}

		public static string More
		{
			get
			{
				return Resources.ResourceManager.GetString("More", Resources.resourceCulture);
			}
		}

		public static string NotSupported
		{
			get
			{
				return Resources.ResourceManager.GetString("NotSupported", Resources.resourceCulture);
			}
		}

		public static string ReDownload
		{
			get
			{
				return Resources.ResourceManager.GetString("ReDownload", Resources.resourceCulture);
			}
		}

		public static string Refuse
		{
			get
			{
				return Resources.ResourceManager.GetString("Refuse", Resources.resourceCulture);
			}
		}

		public static string Remove
		{
			get
			{
				return Resources.ResourceManager.GetString("Remove", Resources.resourceCulture);
			}
		}

		public static string SkipVersion
		{
			get
			{
				return Resources.ResourceManager.GetString("SkipVersion", Resources.resourceCulture);
			}
		}

		public static string SkipVersionDescription
		{
			get
			{
				return Resources.ResourceManager.GetString("SkipVersionDescription", Resources.resourceCulture);
			}
		}

		public static string Start
		{
			get
			{
				return Resources.ResourceManager.GetString("Start", Resources.resourceCulture);
			}
		}

		public static string TryToRestart
		{
			get
			{
				return Resources.ResourceManager.GetString("TryToRestart", Resources.resourceCulture);
			}
		}

		public static string UnBuy
		{
			get
			{
				return Resources.ResourceManager.GetString("UnBuy", Resources.resourceCulture);
			}
		}

		public static string Update
		{
			get
			{
				return Resources.ResourceManager.GetString("Update", Resources.resourceCulture);
			}
		}

		public static string UpdateData
		{
			get
			{
				return Resources.ResourceManager.GetString("UpdateData", Resources.resourceCulture);
			}
		}

		public static string UpdateFail
		{
			get
			{
				return Resources.ResourceManager.GetString("UpdateFail", Resources.resourceCulture);
			}
		}

		public static string UserAgreement
		{
			get
			{
				return Resources.ResourceManager.GetString("UserAgreement", Resources.resourceCulture);
			}
		}

		public static string UserCenter
		{
			get
			{
				return Resources.ResourceManager.GetString("UserCenter", Resources.resourceCulture);
			}
		}

		public static string ValidateFail
		{
			get
			{
				return Resources.ResourceManager.GetString("ValidateFail", Resources.resourceCulture);
			}
		}

		public static string Warning
		{
			get
			{
				return Resources.ResourceManager.GetString("Warning", Resources.resourceCulture);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get
			{
				return Resources.resourceCulture;
			}
			set
			{
				Resources.resourceCulture = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (Resources.resourceMan == null)
				{
					Resources.resourceMan = new ResourceManager("dravolio_manager.Language.MainWindow.Resources", typeof(Resources).Assembly);
				}
				return Resources.resourceMan;
			}
		}
	}
}
