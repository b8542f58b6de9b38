namespace Renbevia.ShellInfrastructure
{
    public enum UserType
    {
        Client,
        Server,
        Workflow,
    }
}
