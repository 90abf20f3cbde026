/*
 * Replaces the browser's native right-click menu with a WPF ContextMenu built from the entries the
 * browser supplies. OnBeforeContextMenu only logs and appends a separator to the browser's model.
 * RunContextMenu snapshots that model, builds the WPF menu on the UI thread and runs each chosen
 * command directly against the browser. OnContextMenuDismissed clears the menu again. The cancel
 * callback is never continued, so a command takes effect only through the menu item's own action,
 * and closing the menu always cancels the browser's request.
 */
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Utilities.Handlers
{
    /// <summary>
    /// 自定义 Browser 菜单
    /// </summary>
    public class CustomMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// Writes the open event and the misspelled word under the cursor to the console, then
        /// changes the model that RunContextMenu later turns into WPF items.
        /// </summary>
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            Console.WriteLine("Context menu opened");
            Console.WriteLine(parameters.MisspelledWord);

            // A separator is added only when the model already has entries, so an empty model
            // never becomes a menu made of a lone separator.
            if (model.Count > 0)
            {
                model.AddSeparator();
            }
        }

        /// <summary>
        /// Handles only the two developer-tools ids, UserFirst + 1 to show and UserFirst + 2 to
        /// close, and returns true for them. Returning false for every other id leaves those
        /// commands to the browser's default handling.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            if (commandId == CefMenuCommand.UserFirst + 1)
            {
                browser.GetHost().ShowDevTools();
                return true;
            }

            if (commandId == CefMenuCommand.UserFirst + 2)
            {
                browser.GetHost().CloseDevTools();
                return true;
            }

            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
            // The cast throws an InvalidCastException if this handler is attached to a browser
            // that is not the WPF ChromiumWebBrowser.
            var webBrowser = (ChromiumWebBrowser)chromiumWebBrowser;

            webBrowser.Dispatcher.Invoke(() =>
            {
                //Remove the ContextMenu property from the ChromiumWebBrowser to restore default behaviour
                webBrowser.ContextMenu = null;
            });
        }

        /// <summary>
        /// Shows the menu itself and returns true, so the browser draws no native menu. Items run
        /// their command straight through the browser objects, and the callback is only ever
        /// cancelled when the menu closes.
        /// </summary>
        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            var webBrowser = (ChromiumWebBrowser)chromiumWebBrowser;

            // The model is read into a list here, on the calling thread, so the UI-thread lambda
            // works on a finished snapshot rather than the lazy iterator over the model.
            var menuItems = GetMenuItems(model).ToList();

            //Must be called on the Main UI thread
            webBrowser.Dispatcher.Invoke(() =>
            {
                //Create a new menu each time the user right clicks
                var menu = new ContextMenu
                {
                    IsOpen = true
                };

                //Closed will be called if the user clicks elsewhere in the browser or presses the Escape key
                //This will allow cef to perform it's default action
                RoutedEventHandler handler = null;
                // The handler unsubscribes itself first, so a menu closed more than once cancels
                // the callback at most once through this handler.
                handler = (sender, args) =>
                {
                    menu.Closed -= handler;

                    // Cancel is skipped once the callback has been disposed, because calling it
                    // then would act on an object that is already released.
                    if (!callback.IsDisposed)
                    {
                        callback.Cancel();
                    }
                };

                menu.Closed += handler;

                //We loop through the model from cef, we create a new menu item for each one
                //with an event to call our method with the cef command
                foreach (var item in menuItems)
                {
                    // The browser marks separators with a NotFound command id and an empty label;
                    // an entry needs both to become a WPF Separator.
                    if (item.Item2 == CefMenuCommand.NotFound && String.IsNullOrWhiteSpace(item.Item1))
                    {
                        menu.Items.Add(new Separator());
                    }
                    else
                    {
                        // Header swaps '&' for '_' because WPF marks access keys with an
                        // underscore where the browser's labels use an ampersand. Each item keeps
                        // the model's enabled state.
                        var menuItem = new MenuItem
                        {
                            Header = item.Item1.Replace("&", "_"),
                            IsEnabled = item.Item3,
                            Command = new RelayCommand(() =>
                            {
                                // Each lambda captures its own loop item, so a click runs that
                                // entry's id. Ids with no case here, such as spell-check
                                // suggestions, do nothing when clicked.
                                switch (item.Item2)
                                {
                                    case CefMenuCommand.Back:
                                        browser.GoBack();
                                        break;
                                    case CefMenuCommand.Forward:
                                        browser.GoForward();
                                        break;
                                    case CefMenuCommand.Cut:
                                        browser.FocusedFrame.Cut();
                                        break;
                                    case CefMenuCommand.Copy:
                                        browser.FocusedFrame.Copy();
                                        break;
                                    case CefMenuCommand.Paste:
                                        browser.FocusedFrame.Paste();
                                        break;
                                    case CefMenuCommand.Print:
                                        browser.GetHost().Print();
                                        break;
                                    case CefMenuCommand.ViewSource:
                                        browser.FocusedFrame.ViewSource();
                                        break;
                                    case CefMenuCommand.Undo:
                                        browser.FocusedFrame.Undo();
                                        break;
                                    case CefMenuCommand.StopLoad:
                                        browser.StopLoad();
                                        break;
                                    case CefMenuCommand.SelectAll:
                                        browser.FocusedFrame.SelectAll();
                                        break;
                                    case CefMenuCommand.Redo:
                                        browser.FocusedFrame.Redo();
                                        break;
                                    case CefMenuCommand.Find:
                                        browser.GetHost().Find(0, parameters.SelectionText, true, false, false);
                                        break;
                                    case CefMenuCommand.Reload:
                                        browser.Reload(false);
                                        break;
                                    case CefMenuCommand.ReloadNoCache:
                                        browser.Reload(true);
                                        break;
                                    case CefMenuCommand.AddToDictionary:
                                        // The word comes from the parameters of this right-click,
                                        // so it is the misspelled word under the cursor when the
                                        // menu opened.
                                        browser.GetHost().AddWordToDictionary(parameters.MisspelledWord);
                                        break;
                                    case CefMenuCommand.UserFirst + 1:
                                        browser.GetHost().ShowDevTools();
                                        break;
                                    case CefMenuCommand.UserFirst + 2:
                                        browser.GetHost().CloseDevTools();
                                        break;
                                }
                            })
                        };

                        menu.Items.Add(menuItem);
                    }
                }

                // Storing the menu on the browser lets OnContextMenuDismissed find and clear it;
                // focusing it gives the menu keyboard input, including Escape to close it.
                webBrowser.ContextMenu = menu;
                webBrowser.ContextMenu.Focus();
            });

            return true;
        }

        /// <summary>
        /// Get menu items
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static IEnumerable<Tuple<string, CefMenuCommand, bool>> GetMenuItems(IMenuModel model)
        {
            // Yields one (label, command id, enabled) tuple per model index in order. Evaluation
            // is lazy, so the model is read only while the caller enumerates.
            for (var i = 0; i < model.Count; i++)
            {
                var label = model.GetLabelAt(i);
                var commandId = model.GetCommandIdAt(i);
                var enabled = model.IsEnabledAt(i);

                yield return new Tuple<string, CefMenuCommand, bool>(label, commandId, enabled);
            }
        }
    }
}
