using System;
using System.Threading.Tasks;

namespace Renbevia.Core
{
    public interface IEventAggregatorService
    {
        /// <summary>
        /// Sends the event to the subscribers in this process.
        /// </summary>
        void Publish<T>(T eventArgs);

        /// <summary>
        /// Sends the event to the subscribers in this process and in the other processes of the
        /// program on this machine.
        /// </summary>
        Task PublishProcessIndependent<T>(T eventArgs);

        IObservable<T> WhenChanged<T>();
    }
}
