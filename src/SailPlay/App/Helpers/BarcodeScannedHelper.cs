using System;
using Newtonsoft.Json.Linq;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Helpers
{
    public static class BarcodeScannedHelper
    {
        /// <summary>
        /// Asks MTS whether the Premium subscription behind the bonus link is active, and if so
        /// stores its client id on the order.
        /// </summary>
        /// <returns>Whether the subscription was applied.</returns>
        public static bool OnBonusLinkScanned(string value, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            var url = $"{PluginContext.Settings.MtsUrl}premium/?link={Uri.EscapeDataString(value)}";
            var answer = JObject.Parse(Main.HttpClient.GetStringAsync(url).GetAwaiter().GetResult());
            if ((string)answer["status"] != "ok")
                return false;

            order.SetPremiumClientId((string)answer["client_id"], operationService);
            return true;
        }
    }
}
