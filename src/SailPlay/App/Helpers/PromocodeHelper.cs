using System;
using Newtonsoft.Json.Linq;

namespace Plugin.SailPlay.App.Helpers
{
    public static class PromocodeHelper
    {
        public enum PromocodeStatus
        {
            /// <summary>
            /// The code may be used.
            /// </summary>
            Default,

            /// <summary>
            /// Promo codes are off, such as while a premium subscription is applied.
            /// </summary>
            Disabled,

            FieldEmpty,

            /// <summary>
            /// SailPlay refused the code.
            /// </summary>
            NotAvailable
        }

        /// <summary>
        /// Asks SailPlay whether the code may be used, by the client with this phone when one is given.
        /// </summary>
        public static PromocodeStatus CheckPromocode(string promocode, string phone)
        {
            if (string.IsNullOrWhiteSpace(promocode))
                return PromocodeStatus.FieldEmpty;

            var url = $"{PluginContext.Settings.SailPlayUrl}promocodes/info/?promocode={Uri.EscapeDataString(promocode)}";
            if (phone != null)
                url += $"&phone={Uri.EscapeDataString(phone)}";

            var answer = JObject.Parse(Main.HttpClient.GetStringAsync(url).GetAwaiter().GetResult());
            return (string)answer["status"] == "ok" ? PromocodeStatus.Default : PromocodeStatus.NotAvailable;
        }
    }
}
