namespace Framework.SQLite3
{
    /// <summary>
    /// How a column is compared in SQLite3Handle's key selects. Between takes two values and
    /// includes both ends.
    /// </summary>
    public enum SQLite3Operator
    {
        Equal,
        Between
    }
}
