// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: a renderer that cannot run here. It is a plain
// WPF element that keeps the address and the objects handed to it; the browser never becomes
// initialized, so no page loads, no script runs and none of its load events is raised.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser
    {
        private readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address { get; set; }

        public bool IsBrowserInitialized { get; private set; }

        public bool CanExecuteJavascriptInMainFrame => IsBrowserInitialized;

        public IContextMenuHandler MenuHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null)
        {
            jsObjects[name] = objectToBind;
        }

        public void Load(string url)
        {
            Address = url;
        }

        public void Reload() { }

        public void ShowDevTools() { }

        public void ExecuteScriptAsync(string script) { }
    }
}
