/*
 * Lazy singleton that picks a random time bonus, weighted by probability, from the AddTimePsb
 * static data table.
 */
using Framework.SQLite3;
using Framework.Tools;
using System.Collections.Generic;
using Assets.Scripts.Bean;

namespace Card.Controller
{
    public class AddTime
    {
        private static AddTime instance;
        private int[] addTimeArray;
        private int[] addTimeProbability;
        /// <summary>
        /// Copies each row into two parallel arrays, so index i pairs an AddTime value with its
        /// Possibility weight; the data is read only once, on first access to Instance.
        /// </summary>
        private AddTime()
        {
            List<AddTimePsb> lst = StaticData.Handle.SelectListT<AddTimePsb>(string.Empty);
            int count = lst.Count;
            addTimeArray = new int[count];
            addTimeProbability = new int[count];
            for (int i = 0; i < count; i++)
            {
                addTimeArray[i] = lst[i].AddTime;
                addTimeProbability[i] = lst[i].Possibility;
            }
        }
        public static AddTime Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AddTime();
                }
                return instance;
            }
        }

        /// <summary>
        /// Passes both arrays to Utility.RandomWithWeight and returns its result.
        /// </summary>
        public int GetTime()
        {
            return Utility.RandomWithWeight(addTimeArray, addTimeProbability);
        }
    }
}
