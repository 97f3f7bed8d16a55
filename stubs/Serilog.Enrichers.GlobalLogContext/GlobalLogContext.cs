// Replacement for Serilog.Enrichers.GlobalLogContext: own code; properties pushed process-wide are added to every event.
using System;
using System.Collections.Generic;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Context
{
    public static class GlobalLogContext
    {
        private static readonly object Gate = new object();
        private static readonly List<KeyValuePair<string, object>> Properties = new List<KeyValuePair<string, object>>();

        public static IDisposable PushProperty(string name, object value)
        {
            var entry = new KeyValuePair<string, object>(name, value);
            lock (Gate) Properties.Add(entry);
            return new Pop(entry);
        }

        internal static void Enrich(LogEvent logEvent, ILogEventPropertyFactory factory)
        {
            lock (Gate)
                foreach (var p in Properties) logEvent.AddOrUpdateProperty(factory.CreateProperty(p.Key, p.Value, true));
        }

        private sealed class Pop : IDisposable
        {
            private KeyValuePair<string, object>? _entry;
            public Pop(KeyValuePair<string, object> entry) { _entry = entry; }
            public void Dispose()
            {
                if (_entry == null) return;
                lock (Gate) Properties.Remove(_entry.Value);
                _entry = null;
            }
        }
    }
}

namespace Serilog.Enrichers
{
    public sealed class GlobalLogContextEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory) { Context.GlobalLogContext.Enrich(logEvent, propertyFactory); }
    }
}

namespace Serilog
{
    public static class GlobalLogContextLoggerConfigurationExtensions
    {
        public static LoggerConfiguration FromGlobalLogContext(this LoggerEnrichmentConfiguration enrichmentConfiguration)
        {
            return enrichmentConfiguration.With(new Enrichers.GlobalLogContextEnricher());
        }
    }
}
