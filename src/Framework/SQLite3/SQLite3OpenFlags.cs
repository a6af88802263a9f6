using System;

namespace Framework.SQLite3
{
    /// <summary>
    /// How SQLite3Handle opens its file, with SQLite's own flag values.
    /// </summary>
    [Flags]
    public enum SQLite3OpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4
    }
}
