namespace Renbevia.Connection
{
    /// <summary>
    /// The protocol of a server endpoint; its lower-case name is the URI scheme.
    /// </summary>
    public enum Protocol
    {
        Http,
        Https,
    }
}
