// Stand-in for the POS host's plugin API (Resto.Front.Api): only the members that the plugin calls.
// The host itself is not rebuilt; InMemoryHost.cs plays its part.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        Restaurant GetHostRestaurant();
        /// <exception cref="Exceptions.EntityNotFoundException">No order has this id.</exception>
        IOrder GetOrderById(Guid orderId);
        /// <returns>Null when no product has this id.</returns>
        Product TryGetProductById(Guid productId);
        /// <summary>Stores a value in the order's data; a null value removes the key.</summary>
        void SetOrderData(IOrder order, string key, string value);
        void AddOrderProductItem(IOrder order, Product product);
        /// <summary>Adds a button to the order screen; disposing the result removes it.</summary>
        IDisposable AddButtonToOrderScreen(string caption, Action<IOrder, IOperationService, IViewManager> callback);
    }

    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }

    public class Product
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }
        IReadOnlyDictionary<string, string> Data { get; }
        IReadOnlyList<Product> Items { get; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>Shows the on-screen keyboard and returns what was typed.</summary>
        string ShowKeyboard(string title, string text, int maxLength);
    }
}
