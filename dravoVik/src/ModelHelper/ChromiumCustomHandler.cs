using CefSharp;
using System;

namespace dravoVik.ModelHelper
{
    public class ChromiumCustomHandler
    {
    }

    /// <summary>
    /// Handler for the embedded browser's context menu; clearing the model in OnBeforeContextMenu
    /// is what leaves the user with no right-click menu.
    /// </summary>
    public class CustomCefMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// Called before a context menu is displayed.
        /// To disable the default context/right click menu just clear the model!
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control</param>
        /// <param name="browser">The browser</param>
        /// <param name="frame">The main or child frame</param>
        /// <param name="parameters">Parameters are used to supply additional context information about the context menu.</param>
        /// <param name="model">the Context Menu Model</param>
        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model)
        {
            // Any failure while clearing is logged and swallowed, so the menu may then show its
            // default items instead of stopping the browser.
            try
            {
                //To disable the menu then call clear
                model.Clear();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ChromiumCustomHandler => CustomCefMenuHandler => OnBeforeContextMenu");
            }

        }

        /// <summary>
        /// You can add items, remove items etc here. Return true if you have 
        /// handled the command!
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control</param>
        /// <param name="browser">The browser</param>
        /// <param name="frame">The main or child frame</param>
        /// <param name="parameters">Parameters are used to supply additional context information about the context menu.</param>
        /// <param name="commandId">the command that the user selected</param>
        /// <param name="eventFlags">will contain additional information about the context menu selection.(Mouse & Keyboard modifiers)</param>
        /// <returns>return true if the command was handled, false for the default implementation.</returns>
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            try
            {
                // With the model cleared there are no entries to pick, so the default handling is
                // left to run.
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ChromiumCustomHandler => CustomCefMenuHandler => OnContextMenuCommand");
                return false;
            }
        }

        /// <summary>
        /// Nothing to release here, since no menu state is kept between calls.
        /// </summary>
        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {

        }

        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            try
            {
                // Returning false lets the default menu run with the now-empty model, which shows
                // nothing.
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ChromiumCustomHandler => CustomCefMenuHandler => RunContextMenu");
                return false;
            }
        }
    }
}
