using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("DravoLio Studio")]
[assembly: AssemblyProduct("DravoLio Studio")]
[assembly: ComVisible(false)]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
// The file version carries the release line (alpha, develop, beta or stable) and the
// configuration carries the backend version this build needs (Constants.LOCAL_EBT_VERSION).
[assembly: AssemblyVersion("1.3.0.0")]
[assembly: AssemblyFileVersion("stable")]
[assembly: AssemblyConfiguration("1.0.0")]
