// Replacement for Serilog.Sinks.Unity3D: own code; writes each Serilog event to UnityEngine.Debug by level.
using System;
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using Serilog.Sinks.Unity3D;

namespace Serilog.Sinks.Unity3D
{
    public sealed class Unity3DLogEventSink : ILogEventSink
    {
        private readonly ITextFormatter _formatter;

        public Unity3DLogEventSink(ITextFormatter formatter) { _formatter = formatter; }

        public void Emit(LogEvent logEvent)
        {
            var writer = new StringWriter();
            _formatter.Format(logEvent, writer);
            var message = writer.ToString().TrimEnd('\r', '\n');
            if (logEvent.Level >= LogEventLevel.Error) UnityEngine.Debug.LogError(message);
            else if (logEvent.Level == LogEventLevel.Warning) UnityEngine.Debug.LogWarning(message);
            else UnityEngine.Debug.Log(message);
        }
    }
}

namespace Serilog
{
    public static class Unity3DLoggerConfigurationExtensions
    {
        private const string DefaultOutputTemplate = "{Message:lj}{NewLine}{Exception}";

        public static LoggerConfiguration Unity3D(this LoggerSinkConfiguration sinkConfiguration, string outputTemplate = DefaultOutputTemplate,
            IFormatProvider formatProvider = null, LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum)
        {
            return sinkConfiguration.Sink(new Unity3DLogEventSink(new MessageTemplateTextFormatter(outputTemplate, formatProvider)), restrictedToMinimumLevel);
        }
    }
}
