// Stands in here for the CefSharp.Wpf library (ChromiumWebBrowser); this is not the maker's code.
// Written from how this code base calls it: a plain WPF control that keeps its Address and the
// objects registered for script, but renders nothing and runs no script.

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser, IDisposable
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(ChromiumWebBrowser), new FrameworkPropertyMetadata(null));

        private readonly InertBrowser _browser = new InertBrowser();
        private readonly ObjectRepository _objects = new ObjectRepository();

        public ChromiumWebBrowser()
        {
            BackCommand = new ActionCommand(() => _browser.GoBack());
            ForwardCommand = new ActionCommand(() => _browser.GoForward());
            CutCommand = new ActionCommand(() => _browser.Cut());
            CopyCommand = new ActionCommand(() => _browser.Copy());
            PasteCommand = new ActionCommand(() => _browser.Paste());
        }

        public ChromiumWebBrowser(string address) : this()
        {
            Address = address;
        }

        /// <summary>The page address; kept, never loaded.</summary>
        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public IContextMenuHandler MenuHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository => _objects;

        /// <summary>Always false: there is no browser engine.</summary>
        public bool IsBrowserInitialized => false;

        /// <summary>Always false: there is no page to run script in.</summary>
        public bool CanExecuteJavascriptInMainFrame => false;

        /// <summary>Declared for subscribers; never raised, since no page ever loads.</summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public ICommand BackCommand { get; }
        public ICommand ForwardCommand { get; }
        public ICommand CutCommand { get; }
        public ICommand CopyCommand { get; }
        public ICommand PasteCommand { get; }

        /// <summary>A browser object whose actions all do nothing.</summary>
        public IBrowser GetBrowser() => _browser;

        /// <summary>Completes at once with Success false and a null Result.</summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string script) => JavascriptResponse.NoEngine();

        /// <summary>Does nothing: no page ever loads.</summary>
        public void ExecuteScriptAsyncWhenPageLoaded(string script) { }

        /// <summary>Forgets the registered objects.</summary>
        public void Dispose() => _objects.Clear();

        private sealed class ObjectRepository : IJavascriptObjectRepository
        {
            private readonly Dictionary<string, object> _bound = new Dictionary<string, object>();

            public void Register(string name, object objectToBind, bool isAsync = false) => _bound.Add(name, objectToBind);
            public bool IsBound(string name) => _bound.ContainsKey(name);
            public void Clear() => _bound.Clear();
        }

        /// <summary>Browser, host and frame in one, with no engine behind them.</summary>
        private sealed class InertBrowser : IBrowser, IBrowserHost, IFrame
        {
            public IFrame FocusedFrame => this;
            public IBrowserHost GetHost() => this;
            public void GoBack() { }
            public void GoForward() { }
            public void Reload(bool ignoreCache) { }
            public void StopLoad() { }
            public void CloseBrowser(bool forceClose) { }

            public void Print() { }
            public void Find(int identifier, string searchText, bool forward, bool matchCase, bool findNext) { }
            public void AddWordToDictionary(string word) { }
            public void ShowDevTools() { }
            public void CloseDevTools() { }

            public void Undo() { }
            public void Redo() { }
            public void Cut() { }
            public void Copy() { }
            public void Paste() { }
            public void SelectAll() { }
            public void ViewSource() { }
        }

        private sealed class ActionCommand : ICommand
        {
            private readonly Action _action;
            public ActionCommand(Action action) { _action = action; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => _action();
        }
    }
}
