// Stand-ins for ABP's Volo.Abp.Guids, Volo.Abp.MultiTenancy and Volo.Abp.EventBus packages, which
// are not served here.
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create()
        {
            return Guid.NewGuid();
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        string? Name { get; }
    }

    // This service runs without tenants.
    public class CurrentTenant : ICurrentTenant, ITransientDependency
    {
        public string? Name => null;
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class;
    }

    // No broker runs here and nothing subscribes: each published event is written to the log.
    public class LoggingDistributedEventBus : IDistributedEventBus, ISingletonDependency
    {
        private readonly ILogger<LoggingDistributedEventBus> _logger;

        public LoggingDistributedEventBus(ILogger<LoggingDistributedEventBus> logger)
        {
            _logger = logger;
        }

        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true) where TEvent : class
        {
            _logger.LogInformation("Published {EventType}: {EventData}", typeof(TEvent).FullName, JsonSerializer.Serialize(eventData));
            return Task.CompletedTask;
        }
    }
}
