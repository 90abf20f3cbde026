/*
 * Watches navigations in the embedded Chromium browser and runs LoginoutAction when the page heads
 * to the portal's logout address; every navigation then continues through the base handler
 * unchanged.
 */
using CefSharp;
using CefSharp.Handler;
using System;

namespace dravolio_manager.Utility
{
    public class DefaultResourceHandler : RequestHandler
    {
        /// <summary>
        /// 注销的时候触发
        /// </summary>
        public Action LoginoutAction { get; set; }
        protected override bool OnBeforeBrowse(global::CefSharp.IWebBrowser chromiumWebBrowser, global::CefSharp.IBrowser browser, global::CefSharp.IFrame frame, global::CefSharp.IRequest request, bool userGesture, bool isRedirect)
        {
            // The match is exact and case-sensitive on the whole URL, redirect query included, so
            // any variation does not fire the action.
            if (request.Url == "https://www.portal.example/web/session/logout?redirect=/")
            {
                LoginoutAction?.Invoke();
            }
            return base.OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);
        }
    }
}
