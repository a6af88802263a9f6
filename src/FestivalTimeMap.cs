/*
 * Plain serializable form of a festival's start, end and last times, which FestivalTime copies.
 */
using System;

[Serializable]
public class FestivalTimeMap
{
    public string EndTime;
    public string StartTime;
    public string LastTime;
}
