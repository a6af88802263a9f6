/*
 * Decides whether a dynamic card event is running for one level. Reset loads or creates the
 * level's stored LevelInfo record and clones that level's config cell. It then checks the cell's
 * open conditions against the record's success and fail counts. When the event is open, GetTrigger
 * tests each trigger group against the record and the live CardHandle counters, and keeps the
 * groups that pass in endEventCollocates. UpdateTrigger then checks those groups' end conditions,
 * and one that holds switches the event off. The constructor calls Reset, so the state is ready
 * before the first GetTrigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicTrigger
{
    private CardHandle handle;
    private int currentLevel;
    private static DynamicCardConfig _cardConfig;
    /// <summary>
    /// Loaded on first access and cached in a static, so every trigger shares one config asset.
    /// </summary>
    private static DynamicCardConfig cardConfig
    {
        get
        {
            if (null == _cardConfig)
            {
                _cardConfig = Resources.Load<DynamicCardConfig>("ConfigData/DynamicCardConfig");
            }
            return _cardConfig;
        }
    }
    private LevelInfo levelInfo;
    private DynamicCardCell cardCell;
    /// <summary>
    /// Trigger groups that are currently active, keyed by their Key. GetTrigger skips any group
    /// held here, which also keeps the Add below from hitting a duplicate key.
    /// </summary>
    private Dictionary<int, DynamicCardCell.Collocate> endEventCollocates;

    //满足事件成立状态
    private bool isDynamicOpen;

    //动态事件进行状态
    private bool isDynamicOn;

    public DynamicTrigger(CardHandle InHandle, int InLevel)
    {
        handle = InHandle;
        currentLevel = InLevel;
        Reset();
    }

    /// <summary>
    /// Afterwards levelInfo is never null. A missing table or row is created with a new LevelInfo
    /// built from the level and two zeros, and that record is stored.
    /// </summary>
    public void Reset()
    {
        isDynamicOn = false;
        if (Framework.SQLite3.DynamicData.Handle.TableExists<LevelInfo>())
        {
            if (Framework.SQLite3.DynamicData.Handle.DataExistsByID<LevelInfo>(currentLevel))
            {
                levelInfo = Framework.SQLite3.DynamicData.Handle.SelectTByID<LevelInfo>(currentLevel);
            }
            else
            {
                levelInfo = new LevelInfo(currentLevel, 0, 0);
                Framework.SQLite3.DynamicData.Handle.InsertT(levelInfo);
            }
        }
        else
        {
            levelInfo = new LevelInfo(currentLevel, 0, 0);
            Framework.SQLite3.DynamicData.Handle.CreateTable<LevelInfo>();
            Framework.SQLite3.DynamicData.Handle.InsertT(levelInfo);
        }

        cardCell = cardConfig.GetCardCellByID(currentLevel);
        if (cardCell != null)
        {
            // GetTrigger writes TriggerEvent into cells reached through cardCell, so it works on
            // this clone instead of the cell cached in the shared config.
            cardCell = cardCell.Clone();
        }

        // The dictionary is reused across resets, and a reset empties it so no group stays active.
        if (endEventCollocates == null)
        {
            endEventCollocates = new Dictionary<int, DynamicCardCell.Collocate>();
        }
        else
        {
            endEventCollocates.Clear();
        }

        if (cardCell != null && cardCell.OpenTrigger != null)
        {
            bool canOpen = true;
            // Every open condition must hold, since the loop stops at the first false. OpenCpFlag
            // and OpenNum are read at the same index, so they need at least as many entries as
            // OpenTrigger. Always and None pass, and an empty array leaves it open.
            for (int i = 0, max = cardCell.OpenTrigger.Length; i < max; i++)
            {
                switch (cardCell.OpenTrigger[i])
                {
                    case OpenEvent.Always:
                        // canOpen is already true here, because a false stops the loop, so Always
                        // acts the same as None.
                        canOpen = true;
                        break;
                    case OpenEvent.None:
                        break;
                    case OpenEvent.Success:
                        canOpen = CompareAWithB(levelInfo.SuccessTime, cardCell.OpenCpFlag[i], cardCell.OpenNum[i]);
                        break;
                    case OpenEvent.Fail:
                        canOpen = CompareAWithB(levelInfo.FailTime, cardCell.OpenCpFlag[i], cardCell.OpenNum[i]);
                        break;
                    default:
                        // An unrecognized open event closes the event.
                        canOpen = false;
                        break;
                }
                if (!canOpen)
                {
                    break;
                }
            }
            isDynamicOpen = canOpen;
        }
        else
        {
            // A level with no config cell or no open conditions never opens.
            isDynamicOpen = false;
        }
    }

    /// <summary>
    /// Checks each cell of each active group. The first cell whose end condition holds turns the
    /// event off. For example, ContinueTime with GE and EndNum 10 ends it once handle.ContinueTime
    /// reaches 10. Cells with other EndEvent values leave the state unchanged.
    /// </summary>
    public void UpdateTrigger()
    {
        if (isDynamicOn)
        {
            foreach (KeyValuePair<int, DynamicCardCell.Collocate> kvp in endEventCollocates)
            {
                DynamicCardCell.Cell[] cells = kvp.Value.CellArray;
                int cellCount = cells.Length;
                for (int j = 0; j < cellCount; j++)
                {
                    switch (cells[j].EndEvent)
                    {
                        case EndEvent.ContinueTime:
                            isDynamicOn = !CompareAWithB(handle.ContinueTime, cells[j].EndCpFlag, cells[j].EndNum);
                            break;
                        case EndEvent.UpperCardCount:
                            isDynamicOn = !CompareAWithB(handle.UpperCardCount, cells[j].EndCpFlag, cells[j].EndNum);
                            break;
                        case EndEvent.SubCardCount:
                            isDynamicOn = !CompareAWithB(handle.SubCardCount, cells[j].EndCpFlag, cells[j].EndNum);
                            break;
                    }
                    if (!isDynamicOn)
                    {
                        // Clearing lets every group trigger again later, and returning at once
                        // stops the foreach from moving on over the changed dictionary, which
                        // would throw.
                        endEventCollocates.Clear();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the event is running. When it is not open, it returns the current
    /// isDynamicOn, which is false after Reset.
    /// </summary>
    public bool GetTrigger()
    {
        if (isDynamicOpen && cardCell != null)
        {
            int collocateCount = cardCell.DynamicTrigger.Length;
            if (collocateCount != 0)
            {
                int cellCount;
                bool isTrigger;
                DynamicCardCell.Cell[] cells;
                for (int i = 0; i < collocateCount; i++)
                {
                    if(endEventCollocates.ContainsKey(cardCell.DynamicTrigger[i].Key))
                    {
                        continue;
                    }
                    cells = cardCell.DynamicTrigger[i].CellArray;
                    cellCount = cells.Length;
                    isTrigger = true;
                    // Every cell in the group must pass, and None passes. A group with no cells
                    // keeps isTrigger true and triggers.
                    for (int j = 0; j < cellCount; j++)
                    {
                        switch (cells[j].TriggerEvent)
                        {
                            case TriggerEvent.None:
                                break;
                            case TriggerEvent.Fail:
                                isTrigger = CompareAWithB(levelInfo.FailTime, cells[j].TriggerCpFlag, cells[j].TriggerNum);
                                break;
                            case TriggerEvent.UpperCardCount:
                                isTrigger = CompareAWithB(handle.UpperCardCount, cells[j].TriggerCpFlag, cells[j].TriggerNum);
                                break;
                            case TriggerEvent.SubCardCount:
                                isTrigger = CompareAWithB(handle.SubCardCount, cells[j].TriggerCpFlag, cells[j].TriggerNum);
                                break;
                            case TriggerEvent.ContinueFlopTime:
                                isTrigger = CompareAWithB(handle.ContinueFlopTime, cells[j].TriggerCpFlag, cells[j].TriggerNum);
                                break;
                            case TriggerEvent.LeftTime:
                                isTrigger = CompareAWithB(handle.LeftTime, cells[j].TriggerCpFlag, cells[j].TriggerNum);
                                break;
                            case TriggerEvent.GoldCoastCount:
                                isTrigger = CompareAWithB(handle.GoldCoastCount, cells[j].TriggerCpFlag, cells[j].TriggerNum);
                                break;
                            default:
                                isTrigger = false;
                                break;
                        }

                        if (!isTrigger)
                        {
                            break;
                        }
                    }

                    if (isTrigger)
                    {
                        isDynamicOn = true;
                        for (int k = 0; k < cellCount; k++)
                        {
                            if (!cells[k].IsRepate)
                            {
                                // A cell that does not repeat gets a value outside the enum, which
                                // falls to the default case. Its group then never triggers again
                                // through this cardCell.
                                cells[k].TriggerEvent = (TriggerEvent)int.MinValue;
                            }
                        }
                        endEventCollocates.Add(cardCell.DynamicTrigger[i].Key, cardCell.DynamicTrigger[i]);
                    }
                }
            }
            // Runs even when nothing new triggered, so end conditions are checked on every call. A
            // group that has just triggered can end the event in the same call.
            UpdateTrigger();
        }
        return isDynamicOn;
    }
    
    /// <summary>
    /// Compares InA with InB using the flag, and an unknown flag gives false. For example, InA 3,
    /// GE and InB 2 give true, while L gives false.
    /// </summary>
    private bool CompareAWithB(int InA, CompareFlag InFlag, int InB)
    {
        switch (InFlag)
        {
            case CompareFlag.L:
                return InA < InB;
            case CompareFlag.LE:
                return InA <= InB;
            case CompareFlag.E:
                return InA == InB;
            case CompareFlag.G:
                return InA > InB;
            case CompareFlag.GE:
                return InA >= InB;
            default:
                return false;
        }
    }
}
