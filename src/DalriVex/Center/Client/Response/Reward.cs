namespace DalriVex.Center.Client.Response
{
    /// <summary>
    /// A reward the server holds for this user, e.g. for installing an offered application.
    /// </summary>
    public class Reward
    {
        public long id;
        public int amount;
    }
}
