/*
 * Shortens counts for display: values of 1000 and up become thousands with a "k" suffix.
 */
namespace Assets.Scripts.Utils
{
    static class StringUtil
    {
        /// <summary>
        /// A string that does not parse as an int is returned unchanged.
        /// </summary>
        public static string ProcessNumOver3(this string numstr)
        {
            int num;
            if (int.TryParse(numstr, out num))
                return ProcessNumOver3(num);
            return numstr;
        }

        public static string ProcessNumOver3(int num)
        {
            if (num >= 1000)
            {
                // Float division, so 1000 gives "1k", 1500 "1.5k" and 1234 "1.234k"; values below
                // 1000, negative ones included, stay plain.
                return (num*1f/1000) + "k";
            }
            return num + string.Empty;
        }
    }
}
