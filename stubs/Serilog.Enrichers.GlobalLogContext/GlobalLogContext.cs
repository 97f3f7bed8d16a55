// Replacement for Serilog.Enrichers.GlobalLogContext: own code; the game pushes no global properties, so the
// enricher it registers adds none.
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Enrichers
{
    public sealed class GlobalLogContextEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory) { }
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
