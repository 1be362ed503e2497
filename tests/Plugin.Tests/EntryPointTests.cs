/*
 * Checks the plugin's start and stop records and its button registration, its behaviour on a host
 * whose terminal lookup throws, and how the Serilog sink maps levels onto the host log. Each test
 * attaches its own host before building the plugin or logger.
 */
using System;
using System.Linq;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Serilog;
using Xunit;

// The plugin and the host are process-wide, as in the POS host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    public class EntryPointTests
    {
        [Fact]
        public void LoadWritesTheStartRecordAndRegistersTheButtonUntilDispose()
        {
            var host = new InMemoryHost().Attach();

            var plugin = new EntryPoint();
            // The start record is written at warning level.
            Assert.Contains(host.LogLines, line => line.StartsWith("WARN Start project:\"iiko-sailplay\", version:\"10.12\""));
            Assert.Equal("SailPlay", Assert.Single(host.Buttons).Caption);

            plugin.Dispose();
            Assert.Empty(host.Buttons);
            Assert.Equal("INFO Plugin stopped.", host.LogLines.Last());
        }

        [Fact]
        public void HostFailureDuringStartIsLoggedAndDisposeStillRuns()
        {
            // Construction must log the terminal failure rather than throw, and it registers no
            // button.
            var host = new FailingHost().Attach();

            var plugin = new EntryPoint();
            Assert.Contains(host.LogLines, line => line.StartsWith("ERROR terminal unavailable"));
            Assert.Empty(host.Buttons);

            // The stop record is still written even though start failed.
            plugin.Dispose();
            Assert.Equal("INFO Plugin stopped.", host.LogLines.Last());
        }

        [Fact]
        public void IikoSinkMapsSerilogLevelsToTheHostLog()
        {
            var host = new InMemoryHost().Attach();
            // Verbose lets every event reach the sink, so each level's mapping shows.
            var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink().CreateLogger();

            logger.Error(new InvalidOperationException("boom"), "error with exception");
            logger.Error("error");
            logger.Information("information");
            logger.Warning("warning");
            logger.Debug("debug");
            logger.Fatal(new InvalidOperationException("boom"), "fatal");

            // For Error, the exception text follows the message after a newline.
            Assert.StartsWith("ERROR error with exception" + Environment.NewLine + "System.InvalidOperationException: boom", host.LogLines[0]);
            // Debug and Fatal both come out as WARN, and Fatal's line carries no exception text.
            Assert.Equal(new[] { "ERROR error", "INFO information", "WARN warning", "WARN debug", "WARN fatal" }, host.LogLines.Skip(1));
        }

        private class FailingHost : InMemoryHost
        {
            public override Terminal GetHostTerminal() => throw new InvalidOperationException("terminal unavailable");
        }
    }
}
