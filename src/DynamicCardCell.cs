/*
 * Holds one level's dynamic card settings as serializable data. Required configurations each pair
 * a key with cells of trigger conditions and results, while optional open triggers sit in three
 * parallel arrays whose compare flags and numbers share indexes. Clone builds a separate copy,
 * duplicating every configuration and cell rather than sharing them.
 */
using System;
/// <summary>
/// 卡牌动态数据
/// </summary>
[Serializable]
public class DynamicCardCell
{
    /// <summary>
    /// 所在关卡id
    /// </summary>
    public int LevelID;

    /// <summary>
    /// 必须要执行的配置信息
    /// </summary>
    public Collocate[] DynamicTrigger;

    /// <summary>
    /// 可选项的配置数据
    /// </summary>
    //配置数据
    public OpenEvent[] OpenTrigger;
    //比较旗帜
    public CompareFlag[] OpenCpFlag;
    public int[] OpenNum;

    /// <summary>
    /// 克隆
    /// </summary>
    /// <returns></returns>
    public DynamicCardCell Clone()
    {
        DynamicCardCell cell = new DynamicCardCell();
        cell.LevelID = LevelID;

        // Clone reads each array's Length, so every array must be set; a null one throws.
        int length = DynamicTrigger.Length;
        cell.DynamicTrigger = new Collocate[length];
        for (int i = 0; i < length; i++)
        {
            cell.DynamicTrigger[i] = DynamicTrigger[i].Clone();
        }

        // The open arrays are copied as parallel lists sized by OpenTrigger, so OpenCpFlag and
        // OpenNum need at least as many entries.
        length = OpenTrigger.Length;
        cell.OpenTrigger = new OpenEvent[length];
        cell.OpenCpFlag = new CompareFlag[length];
        cell.OpenNum = new int[length];
        for (int i = 0; i < length; i++)
        {
            // Open entries are assigned as they are rather than cloned.
            cell.OpenTrigger[i] = OpenTrigger[i];
            cell.OpenCpFlag[i] = OpenCpFlag[i];
            cell.OpenNum[i] = OpenNum[i];
        }

        return cell;
    }

    /// <summary>
    /// 数据单元
    /// </summary>
    [Serializable]
    public class Cell
    {
        //是否可重复
        public bool IsRepate;
        //条件-ID
        public TriggerEvent TriggerEvent;
        //条件-比较旗帜
        public CompareFlag TriggerCpFlag;
        //条件-Num
        public int TriggerNum;
        //结果-ID
        public EndEvent EndEvent;
        //结果-比较旗帜
        public CompareFlag EndCpFlag;
        //结果-Num
        public int EndNum;

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public Cell Clone()
        {
            Cell cell = new Cell();
            cell.IsRepate = IsRepate;
            cell.TriggerEvent = TriggerEvent;
            cell.TriggerCpFlag = TriggerCpFlag;
            cell.TriggerNum = TriggerNum;
            cell.EndEvent = EndEvent;
            cell.EndCpFlag = EndCpFlag;
            cell.EndNum = EndNum;
            return cell;
        }

        /// <summary>
        /// 调试用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return IsRepate + ", " + TriggerEvent + ", " + TriggerCpFlag + ", " + TriggerNum + ", " + EndEvent + ", " + EndCpFlag + ", " + EndNum;
        }
    }

    /// <summary>
    /// 数据配置
    /// </summary>
    [Serializable]
    public class Collocate
    {
        public int Key;
        public Cell[] CellArray;

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public Collocate Clone()
        {
            Collocate cell = new Collocate();
            cell.Key = Key;
            int length = CellArray.Length;
            cell.CellArray = new Cell[length];
            for (int i = 0; i < length; i++)
            {
                // Cells are cloned one by one, so editing the copy leaves the source cells
                // unchanged.
                cell.CellArray[i] = CellArray[i].Clone();
            }
            return cell;
        }
    }
}
