/*
 * A Serilog sink that forwards each event's rendered message to the host's PluginContext.Log,
 * choosing the host log method by the event level.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            var renderedMessage = logEvent.RenderMessage(_formatProvider);

            // An Error that carries an exception passes it to the host log; an Error without one
            // logs text only, Information maps to Info, and any other level falls through to Warn.
            if (logEvent.Level == LogEventLevel.Error
                && logEvent.Exception != null)
            {
                PluginContext.Log.Error(renderedMessage, logEvent.Exception);
                return;
            }

            if (logEvent.Level == LogEventLevel.Error)
            {
                PluginContext.Log.Error(renderedMessage);
                return;
            }

            if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(renderedMessage);
                return;
            }

            PluginContext.Log.Warn(renderedMessage);
        }
    }
}
