namespace MelmeVio.Data
{
    /// <summary>
    /// One static table of StaticDataManager: its collection, how to build its request, and how
    /// its download ended (an error also counts as finished).
    /// </summary>
    public class StaticDataTable
    {
        public StaticDataTableTypes type;
        public ServerDataCache table;
        public RequestCreator reqCreator;
        public bool downloadFinished = false;
        public bool hadDownloadError = false;
    }
}
