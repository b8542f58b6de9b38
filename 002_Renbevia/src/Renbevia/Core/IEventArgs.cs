namespace Renbevia.Core
{
    /// <summary>
    /// Marks a class as an event that is sent through the <see cref="IEventAggregatorService"/>.
    /// </summary>
    public interface IEventArgs
    {
    }
}
