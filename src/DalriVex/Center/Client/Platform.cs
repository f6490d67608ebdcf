namespace DalriVex.Center.Client
{
    /// <summary>
    /// The store platform the client reports to the SGCenter server with each request.
    /// </summary>
    public enum Platform
    {
        Android
    }
}
