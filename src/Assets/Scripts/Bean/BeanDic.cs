namespace Assets.Scripts.Bean {
    /// <summary>
    /// Bean to Dictionary
    /// </summary>
    public abstract class BeanDic
    {
        /// <summary>
        /// get Dictionary<string,object>
        /// </summary>
        /// <returns></returns>
        public abstract System.Collections.Generic.Dictionary<string,object> ToDictionary();
    }
}
