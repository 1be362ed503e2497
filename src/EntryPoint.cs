/*
 * Starts and stops the plugin inside the Resto.Front host. The constructor configures Serilog,
 * with a Sentry sink and a host-log sink, then initializes the SailPlay context and ViewSession,
 * and passes the subscriptions stack to Main.Run. Dispose undoes this in reverse order: it calls
 * Main.Stop, pops the subscriptions last-in-first-out, shuts down ViewSession, and finally flushes
 * Serilog. Errors during startup and shutdown are written to the host log instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Plugin.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry;
using Sentry.Serilog;
using Log = Serilog.Log;
using LoggerConfiguration = Serilog.LoggerConfiguration;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Main.Run fills this stack with disposables; Dispose pops them, so the last one
        /// registered is released first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            // Created before the try block so Dispose can always drain it, even if startup throws
            // part way through.
            subscriptions = new Stack<IDisposable>();

            try
            {
                // Configures the logger first, so Serilog is ready before ViewSession and Main.Run
                // execute.
                InitializeComponents();
                ViewSession.Initialize();

                Main.Run(subscriptions,
                    Consts.ProjectName,
                    Consts.ReleaseType,
                    Consts.ReleaseVersion);

                // Logged at Warning because the Sentry sink only raises events from Warning up, so
                // each start reaches Sentry as well as the host log.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // Any startup failure is caught and written straight to the host log, since
                // Serilog may not be configured yet; the plugin object is still created.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty(nameof(Consts.ProjectName), Consts.ProjectName)
                .Enrich.WithProperty(nameof(Consts.SourceName), Consts.SourceName)
                .Enrich.WithProperty(nameof(Consts.ReleaseVersion), Consts.ReleaseVersion)
                .Enrich.WithProperty(nameof(Consts.ReleaseType), Consts.ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 100;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Information and above are recorded as breadcrumbs attached to later events;
                    // only Warning and above are sent as Sentry events.
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    item.DefaultTags.Add(nameof(Consts.ProjectName), Consts.ProjectName);
                    item.DefaultTags.Add(nameof(Consts.SourceName), Consts.SourceName);
                    item.DefaultTags.Add(nameof(Consts.ReleaseVersion), Consts.ReleaseVersion);
                    item.DefaultTags.Add(nameof(Consts.ReleaseType), Consts.ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Reads the host terminal and restaurant once, while the logger is built, so these tags
        /// stay fixed for the logger's lifetime.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        public void Dispose()
        {
            try
            {
                // Main is stopped before its subscriptions are disposed; each shutdown step has
                // its own try, so one failure does not skip the rest.
                Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException) { }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // InvalidComObjectException is ignored without logging, here and above; any other
            // error is logged and the loop moves on to the next item.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException) { }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushed last so events logged during shutdown still reach Sentry; the final message
            // goes directly to the host log, bypassing Serilog.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
