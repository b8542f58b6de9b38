namespace Renbevia.Core
{
    /// <summary>
    /// The aggregator chosen when the Grpc server setting is on (see Helpers.IsGrpcServerEnabled).
    /// It publishes to the other processes over the same loopback transport and receives nothing
    /// from them.
    /// </summary>
    public class EventAggregatorGrpcService : EventAggregatorService
    {
        public EventAggregatorGrpcService()
            : base(false)
        {
        }
    }
}
