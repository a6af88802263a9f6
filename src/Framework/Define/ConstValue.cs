namespace Framework.Define
{
    /// <summary>
    /// Sorting orders (order in layer) of the card props' meshes.
    /// </summary>
    public static class ConstValue
    {
        public const int TailOIL = -5;
        public const int AboveDeffaultOIL_U_1 = 1;
    }
}
