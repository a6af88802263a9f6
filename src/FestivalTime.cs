/*
 * Holds a festival's start, end and last times as strings. An instance is built empty, from three
 * strings, or by copying a FestivalTimeMap. The setters are private, so code outside the class
 * cannot change the values after construction.
 */
using System;
using Framework.DataStruct;

[Serializable]
public class FestivalTime : Base
{
    private static FestivalTime instance;

    public FestivalTime()
    {
    }

    public FestivalTime(string startTime, string endTime, string lastTime)
    {
        this.StartTime = startTime;
        this.EndTime = endTime;
        this.LastTime = lastTime;
    }

    public FestivalTime(FestivalTimeMap map)
    {
        this.StartTime = (map.StartTime);
        this.EndTime = (map.EndTime);
        this.LastTime = (map.LastTime);
    }

    /// <summary>
    /// Lazily creates one empty instance with all times null. Instances made with the other
    /// constructors are separate from it.
    /// </summary>
    public static FestivalTime Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FestivalTime();
            }
            return instance;
        }
    }

    [Sync(2)]
    public string LastTime { get; private set; }

    [Sync(0)]
    public string EndTime { get; private set; }

    [Sync(1)]
    public string StartTime { get; private set; }

    public override string ToString()
    {
        return "LastTime = " + this.LastTime + ", StartTime = " + this.StartTime + ", EndTime = " + this.EndTime;
    }
}
