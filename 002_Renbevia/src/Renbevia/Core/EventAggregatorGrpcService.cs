namespace Renbevia.Core
{
    /// <summary>
    /// The aggregator chosen when the Grpc server setting is on (see Helpers.IsGrpcServerEnabled).
    /// It publishes to the other processes over the same loopback transport; the instance of a running
    /// process (StartupHelper.PrepareEnvironment) also receives from them, a second start only publishes.
    /// </summary>
    public class EventAggregatorGrpcService : EventAggregatorService
    {
        /// <param name="receiveFromOtherProcesses">Whether events published by other processes reach this one.</param>
        public EventAggregatorGrpcService(bool receiveFromOtherProcesses = false)
            : base(receiveFromOtherProcesses)
        {
        }
    }
}
