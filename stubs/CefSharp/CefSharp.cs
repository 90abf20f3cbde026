// Stands in here for the CefSharp library (namespaces CefSharp and CefSharp.Handler); this is not
// the maker's code. Written from how this code base calls it: there is no browser engine behind
// it, so nothing is rendered and no script runs.

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>Process-wide start-up. Records the settings; there is no engine to start.</summary>
    public static class Cef
    {
        private static CefSettings _settings;

        /// <summary>Always succeeds and returns true.</summary>
        public static bool Initialize(CefSettings settings)
        {
            _settings = settings;
            return true;
        }
    }

    public class CefSettings
    {
        public LogSeverity LogSeverity { get; set; }

        /// <summary>Switch name (with or without leading dashes) to value.</summary>
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public enum LogSeverity
    {
        Default = 0,
        Disable = 99,
    }

    /// <summary>Context-menu command ids (the numbers of CEF's menu id table).</summary>
    public enum CefMenuCommand
    {
        NotFound = -1,
        Back = 100,
        Forward = 101,
        Reload = 102,
        ReloadNoCache = 103,
        StopLoad = 104,
        Undo = 110,
        Redo = 111,
        Cut = 112,
        Copy = 113,
        Paste = 114,
        SelectAll = 116,
        Find = 130,
        Print = 131,
        ViewSource = 132,
        AddToDictionary = 206,
        UserFirst = 26500,
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
    }

    /// <summary>Outcome of a script evaluation. Here always: Success false, Result null.</summary>
    public class JavascriptResponse
    {
        internal JavascriptResponse(bool success, string message, object result)
        {
            Success = success;
            Message = message;
            Result = result;
        }

        public bool Success { get; }
        public string Message { get; }
        public object Result { get; }

        internal static Task<JavascriptResponse> NoEngine()
        {
            return Task.FromResult(new JavascriptResponse(false, "no browser engine here", null));
        }
    }

    /// <summary>Objects exposed to page script by name.</summary>
    public interface IJavascriptObjectRepository
    {
        /// <summary>Records the object; a name already bound throws ArgumentException.</summary>
        void Register(string name, object objectToBind, bool isAsync = false);
        bool IsBound(string name);
    }

    public sealed class FrameLoadEndEventArgs : EventArgs
    {
        internal FrameLoadEndEventArgs() { }
    }

    /// <summary>A browser control (ChromiumWebBrowser implements it).</summary>
    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
        IFrame FocusedFrame { get; }
        IBrowserHost GetHost();
        void GoBack();
        void GoForward();
        void Reload(bool ignoreCache);
        void StopLoad();
        void CloseBrowser(bool forceClose);
    }

    public interface IFrame
    {
        void Undo();
        void Redo();
        void Cut();
        void Copy();
        void Paste();
        void SelectAll();
        void ViewSource();
    }

    public interface IBrowserHost
    {
        void Print();
        void Find(int identifier, string searchText, bool forward, bool matchCase, bool findNext);
        void AddWordToDictionary(string word);
        void ShowDevTools();
        void CloseDevTools();
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IContextMenuParams
    {
        string MisspelledWord { get; }
        string SelectionText { get; }
    }

    public interface IMenuModel
    {
        int Count { get; }
        bool AddSeparator();
        string GetLabelAt(int index);
        CefMenuCommand GetCommandIdAt(int index);
        bool IsEnabledAt(int index);
    }

    public interface IRunContextMenuCallback
    {
        bool IsDisposed { get; }
        void Cancel();
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    /// <summary>
    /// Download handler slot of ChromiumWebBrowser. Without an engine no download starts here, so
    /// nothing calls it.
    /// </summary>
    public interface IDownloadHandler
    {
        /// <summary>Before a download starts; the callback decides where it is saved.</summary>
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        /// <summary>Progress, completion or cancellation of a download.</summary>
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    /// <summary>A download as the page offers it.</summary>
    public sealed class DownloadItem
    {
        /// <summary>File name the page proposes for the download.</summary>
        public string SuggestedFileName { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }

        /// <summary>Goes on with the download to downloadPath, or lets the user choose when showDialog is true.</summary>
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback
    {
    }
}

namespace CefSharp.Handler
{
    /// <summary>Base for request handlers; by default lets every navigation go ahead.</summary>
    public class RequestHandler
    {
        /// <summary>Return true to cancel the navigation. The default returns false.</summary>
        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }
    }
}
