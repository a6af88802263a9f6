/*
 * Holds one log row keyed by ID, with JsonData, UpdateTime and Action all kept as strings.
 * Equality and hashing use ID alone.
 */
using System;

/// <summary>
/// A log record waiting for upload.
/// </summary>
public class LogCache : Framework.DataStruct.Base
{
    /****************************************************************/
    #region Properties

    [Framework.DataStruct.Sync(0)]
    public int ID { get; private set; }

    /// <summary>
    /// JsonData is stored as raw text, and nothing here parses it or checks that it is valid JSON.
    /// </summary>
    [Framework.DataStruct.Sync(1)]
    public string JsonData { get; set; }

    /// <summary>
    /// UpdateTime is a string, so ordering rows by time needs parsing, not string comparison.
    /// </summary>
    [Framework.DataStruct.Sync(2)]
    public string UpdateTime { get; set; }

    [Framework.DataStruct.Sync(3)]
    public string Action { get; set; }

    #endregion
    /****************************************************************/
    #region Method

    public LogCache() : base()
    {

    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "LogCache : ID = " + ID
            + ", JsonData = " + JsonData
            + ", UpdateTime = " + UpdateTime
            + ", Action = " + Action
        ;
    }

    public override bool Equals(Object InObj)
    {
        if (null == InObj)
        {
            return false;
        }
        else
        {
            // Two cached records with the same ID compare equal even if their payloads differ.
            return (InObj is LogCache) && (((LogCache)InObj).ID == ID);
        }
    }

    #endregion
    /****************************************************************/
}
