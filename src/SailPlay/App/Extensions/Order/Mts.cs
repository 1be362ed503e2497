/*
 * Keeps the MTS Premium client id under one key of the order's data: reading looks it up on the
 * order itself, and writing goes through the operation service passed in.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
    /// <summary>
    /// MTS Premium's values in the order's stored data.
    /// </summary>
    public static class MtsOrderExtensions
    {
        private const string PremiumClientIdKey = "Mts.PremiumClientId";

        public static string GetPremiumClientId(this IOrder order)
        {
            // An order with no id stored gives null.
            return order.Data.TryGetValue(PremiumClientIdKey, out var clientId) ? clientId : null;
        }

        public static void SetPremiumClientId(this IOrder order, string clientId, IOperationService operationService)
        {
            operationService.SetOrderData(order, PremiumClientIdKey, clientId);
        }
    }
}
