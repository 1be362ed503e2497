/*
 * Starts and stops the SailPlay part of the plugin. Run creates the HTTP client the helpers share
 * and adds a SailPlay order-screen button, pushing its handle onto the caller's stack. Pressing
 * the button opens the action selector through the view session and logs any error.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using IOperationService = Resto.Front.Api.IOperationService;

namespace Plugin.SailPlay
{
    public static class Main
    {
        /// <summary>
        /// The client through which the helpers reach the SailPlay and MTS servers.
        /// </summary>
        internal static HttpClient HttpClient { get; private set; }

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            HttpClient = new HttpClient();
            // For project "P", version "2" and type "beta", the user agent is "P/2-beta".
            HttpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"{projectName}/{releaseVersion}-{releaseType}");

            subscriptions.Push(PluginContext.Operations.AddButtonToOrderScreen("SailPlay", ShowActionSelector));
        }

        public static void Stop()
        {
            // Calling Stop before Run, or twice, does nothing; after Stop the helpers have no
            // client until Run is called again.
            HttpClient?.Dispose();
            HttpClient = null;
        }

        private static void ShowActionSelector(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(order.Id, viewManager,
                exception => Log.Error(exception, exception.Message), operationService));
        }
    }
}
