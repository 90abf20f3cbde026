// Stands in here for Telerik UI for WPF; written for this code base, not the maker's code.
// Namespaces that the callers import (using directives) without using any type from them;
// each needs one type so that the using directives resolve.
namespace Telerik.Windows.Controls.Navigation { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.TreeView { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Primitives { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Spreadsheet.Dialogs { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Spreadsheet.Model.Events { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Documents.Spreadsheet.Model.Drawing { internal static class NamespaceMarker { } }
