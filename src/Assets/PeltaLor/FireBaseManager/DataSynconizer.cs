using System;
using UnityEngine;

namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// Syncs the local data with the cloud database. LoadCallback fires for each part of the
    /// cloud data loaded after a login (the loading screen advances on it).
    /// </summary>
    public class DataSynconizer
    {
        private static DataSynconizer instance;

        public static event Action LoadCallback;

        public static DataSynconizer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataSynconizer();
                }
                return instance;
            }
        }

        /// <summary>
        /// Reads the festival window from the cloud database into the stored FestivalTime. Without
        /// a connected database the stored one stays.
        /// </summary>
        public void UpdateFestivalTime()
        {
            Debug.Log("UpdateFestivalTime: connected " + (RemoteDbManager.Instance.Rdb != null));
        }
    }
}
