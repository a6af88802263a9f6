namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// The player's cloud database.
    /// </summary>
    public class RemoteDbManager
    {
        private static RemoteDbManager instance;

        /// <summary>
        /// The connected database; it stays null, as there is no remote database here.
        /// </summary>
        public object Rdb;

        public static RemoteDbManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RemoteDbManager();
                }
                return instance;
            }
        }
    }
}
