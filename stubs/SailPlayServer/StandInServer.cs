// Stand-in for the SailPlay and MTS Premium servers, which can't be had here: one HTTP server that
// answers the plugin's two requests from data.json (promo codes, each open to all or personal to
// one phone; bonus links of active Premium subscriptions with their client ids).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SailPlayServer
{
    public sealed class StandInServer : IDisposable
    {
        public const string Prefix = "http://127.0.0.1:5080/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public StandInServer(string dataFile = null)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            _listener.Prefixes.Add(Prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        public static void Main(string[] args)
        {
            using (new StandInServer(args.FirstOrDefault()))
            {
                Console.WriteLine($"SailPlay and MTS stand-in on {Prefix}; Enter stops it.");
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                var answer = Answer(context.Request);
                context.Response.StatusCode = answer == null ? 404 : 200;
                var body = Encoding.UTF8.GetBytes(answer?.ToString() ?? string.Empty);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private JObject Answer(HttpListenerRequest request)
        {
            var query = request.QueryString;
            switch (request.Url.AbsolutePath)
            {
                case "/promocodes/info/":
                    var open = _data["promocodes"].Any(p => (string)p["code"] == query["promocode"]
                        && ((string)p["phone"] == null || (string)p["phone"] == query["phone"]));
                    return open ? Ok() : Error("Promo code is not available");
                case "/premium/":
                    var subscription = _data["premium"].FirstOrDefault(p => (string)p["link"] == query["link"]);
                    return subscription == null ? Error("Subscription is not active") : Ok(subscription["client_id"]);
                default:
                    return null;
            }
        }

        private static JObject Ok(JToken clientId = null)
        {
            var answer = new JObject { ["status"] = "ok" };
            if (clientId != null)
                answer["client_id"] = clientId;
            return answer;
        }

        private static JObject Error(string message) => new JObject { ["status"] = "error", ["message"] = message };

        public void Dispose() => _listener.Close();
    }
}
