using System;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    /// <summary>
    /// SailPlay's values in the order's stored data.
    /// </summary>
    public static class SailPlayOrderExtensions
    {
        private const string PromocodeKey = "SailPlay.Promocode";

        /// <summary>
        /// Written when a SailPlay client checks in on the order.
        /// </summary>
        public const string CheckinKey = "SailPlay.Checkin";

        public static string GetPromocodeData(this IOrder order)
        {
            return order.Data.TryGetValue(PromocodeKey, out var promocode) ? promocode : null;
        }

        /// <summary>
        /// A null code removes it from the order.
        /// </summary>
        public static void SetPromocodeData(this IOrder order, string promocode, IOperationService operationService)
        {
            operationService.SetOrderData(order, PromocodeKey, promocode);
        }

        public static void ClearPromocodeData(this IOrder order, IOperationService operationService)
        {
            order.SetPromocodeData(null, operationService);
        }

        /// <returns>The client checked in on the order, or null.</returns>
        public static CheckinData GetCheckinData(this IOrder order)
        {
            return order.Data.TryGetValue(CheckinKey, out var checkin) ? JsonConvert.DeserializeObject<CheckinData>(checkin) : null;
        }

        public static void AddSailPlayPreferenceProduct(this IOrder order, Guid productId, IOperationService operationService)
        {
            operationService.AddOrderProductItem(order, operationService.TryGetProductById(productId));
        }
    }

    public class CheckinData
    {
        public string UserPhone { get; set; }
    }
}
