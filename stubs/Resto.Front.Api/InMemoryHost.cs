// Stand-in for the POS host: an in-memory terminal, restaurant, products, orders and order-screen
// buttons, a console keyboard, and a log that prints each line with its level.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public class InMemoryHost : IOperationService, IViewManager, ILog
    {
        public Terminal Terminal { get; set; } = new Terminal { Id = Guid.NewGuid(), Name = "Terminal 1" };
        public Restaurant Restaurant { get; set; } = new Restaurant { Name = "Restaurant", DepartmentCode = "001" };
        public List<Product> Products { get; } = new List<Product>();
        public List<Order> Orders { get; } = new List<Order>();
        public List<Button> Buttons { get; } = new List<Button>();
        public List<string> LogLines { get; } = new List<string>();

        /// <summary>Makes this host the one that plugins see through PluginContext.</summary>
        public InMemoryHost Attach()
        {
            PluginContext.Log = this;
            PluginContext.Operations = this;
            return this;
        }

        public virtual Terminal GetHostTerminal() => Terminal;

        public Restaurant GetHostRestaurant() => Restaurant;

        public IOrder GetOrderById(Guid orderId) =>
            Orders.FirstOrDefault(o => o.Id == orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found.");

        public Product TryGetProductById(Guid productId) => Products.FirstOrDefault(p => p.Id == productId);

        public void SetOrderData(IOrder order, string key, string value)
        {
            var data = ((Order)GetOrderById(order.Id)).Data;
            if (value == null)
                data.Remove(key);
            else
                data[key] = value;
        }

        public void AddOrderProductItem(IOrder order, Product product) => ((Order)GetOrderById(order.Id)).Items.Add(product);

        public IDisposable AddButtonToOrderScreen(string caption, Action<IOrder, IOperationService, IViewManager> callback)
        {
            var button = new Button { Caption = caption, Callback = callback, Host = this };
            Buttons.Add(button);
            return button;
        }

        /// <summary>
        /// Reads one console line in place of the host's on-screen keyboard; the text is cut to
        /// maxLength characters, and end of input gives an empty string.
        /// </summary>
        public string ShowKeyboard(string title, string text, int maxLength)
        {
            Console.WriteLine($"[keyboard] {title} ({text}), {maxLength} characters at most:");
            var line = Console.ReadLine() ?? string.Empty;
            return line.Length > maxLength ? line.Substring(0, maxLength) : line;
        }

        public void Info(string message) => Write("INFO", message);

        public void Warn(string message) => Write("WARN", message);

        public void Error(string message) => Write("ERROR", message);

        public void Error(string message, Exception exception) => Write("ERROR", message + Environment.NewLine + exception);

        private void Write(string level, string message)
        {
            var line = $"{level} {message}";
            lock (LogLines)
                LogLines.Add(line);
            Console.WriteLine(line);
        }

        public class Order : IOrder
        {
            public Guid Id { get; set; } = Guid.NewGuid();
            public Dictionary<string, string> Data { get; } = new Dictionary<string, string>();
            public List<Product> Items { get; } = new List<Product>();
            IReadOnlyDictionary<string, string> IOrder.Data => Data;
            IReadOnlyList<Product> IOrder.Items => Items;
        }

        public class Button : IDisposable
        {
            public string Caption { get; set; }
            public Action<IOrder, IOperationService, IViewManager> Callback { get; set; }
            public InMemoryHost Host { get; set; }

            /// <summary>Runs the callback as the host does when the button is pressed on an order.</summary>
            public void Press(IOrder order) => Callback(order, Host, Host);

            public void Dispose() => Host.Buttons.Remove(this);
        }
    }
}
