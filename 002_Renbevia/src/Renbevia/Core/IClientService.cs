namespace Renbevia.Core
{
    /// <summary>
    /// Marks a class as a service that is kept in the <see cref="ClientServiceManager"/>.
    /// </summary>
    public interface IClientService
    {
    }
}
