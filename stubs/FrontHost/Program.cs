// The start, a stand-in for the POS host program: sets up the in-memory host, loads the plugin,
// presses its order-screen buttons as typed and unloads it. The host's licence check is not rebuilt.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Plugin;
using Resto.Front.Api;

namespace FrontHost
{
    public static class Program
    {
        public static void Main()
        {
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Plugin.SailPlay.PluginContext.SettingsFileName)));
            var host = new InMemoryHost().Attach();
            host.Products.Add(new Product { Id = (Guid)settings["PreferenceProductId"], Name = "Подарок", IsActive = true });
            var order = new InMemoryHost.Order();
            host.Orders.Add(order);

            IFrontPlugin plugin = new EntryPoint();
            while (true)
            {
                Console.WriteLine($"Order {order.Id}, order-screen buttons:");
                for (var i = 0; i < host.Buttons.Count; i++)
                    Console.WriteLine($"  {i + 1}. {host.Buttons[i].Caption}");
                Console.WriteLine("Number of the button to press, or an empty line to unload the plugin:");

                var line = Console.ReadLine();
                if (string.IsNullOrEmpty(line))
                    break;
                if (!int.TryParse(line, out var number) || number < 1 || number > host.Buttons.Count)
                    continue;

                try
                {
                    host.Buttons[number - 1].Press(order);
                    Console.WriteLine($"{host.Buttons[number - 1].Caption}: done.");
                }
                catch (Exception e)
                {
                    host.Error(e.Message, e);
                }
            }

            plugin.Dispose();
        }
    }
}
