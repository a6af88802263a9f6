/*
 * Keeps a counted set of card keys from 0 to capacity minus one; adding a key that is already
 * present only raises its count, and Count reports distinct keys. keyArray[key] holds the copy
 * count at [0] and the key's slot in valueArray at [1], while valueArray[0..size) packs the
 * distinct keys densely. Because of this, add, remove, membership and indexed reads each take
 * constant time. Removing a key's last copy fills the freed slot with the final packed key, so the
 * order seen through the indexer can change.
 */
using UnityEngine;
/// <summary>
/// 算法队列-自定义数组
/// </summary>
public class AlgorithmArray
{
    /// <summary>
    /// 牌的索引
    /// </summary>
    private int[][] keyArray;
    /// <summary>
    /// 牌的点数
    /// </summary>
    private int[] valueArray;
    /// <summary>
    /// 当前长度
    /// </summary>
    private int size;
    /// <summary>
    /// 存储量
    /// </summary>
    private int capacity;
    /// <summary>
    /// 构造函数
    /// </summary>
    public AlgorithmArray()
    {
        valueArray = new int[ConstData.CardCount];
        keyArray = new int[ConstData.CardCount][];
        // Capacity is fixed here; Add rejects any key outside it rather than growing.
        capacity = ConstData.CardCount;
        Reset();
    }

    /// <summary>
    /// 长度
    /// </summary>
    public int Count
    {
        get { return size; }
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // Each key gets a fresh two-slot array, so every count and stored position restarts at
        // zero; the filler written into valueArray is not reachable through the indexer while size
        // is zero.
        size = 0;
        for (int i = 0; i < capacity; i++)
        {
            keyArray[i] = new int[2];
            valueArray[i] = i;
        }
    }

    /// <summary>
    /// 获取存储的数据
    /// </summary>
    /// <param name="OutArrayLength"></param>
    /// <returns></returns>
    public int[] GetArray(out int OutArrayLength)
    {
        // The backing array itself is returned, and only its first OutArrayLength entries are
        // current.
        OutArrayLength = size;
        return valueArray;
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="InKey"></param>
    public void Add(int InKey)
    {
        // When every slot is in use, only keys already present can be added, since a repeat needs
        // no new slot.
        if (0 > InKey || InKey >= capacity || (size == capacity && 0 == keyArray[InKey][0]))
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey + "    " + size + "    " + capacity);
            return;
        }
        // First copy: append the key at the end of the packed part and record that slot.
        if (0 == keyArray[InKey][0])
        {
            valueArray[size] = InKey;
            keyArray[InKey][1] = size;
            size++;
        }
        keyArray[InKey][0]++;
    }

    /// <summary>
    /// 移除
    /// </summary>
    /// <param name="InKey"></param>
    public void Remove(int InKey)
    {
        if (0 > InKey || InKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey + "    " + size + "    " + capacity);
            return;
        }
        int count = keyArray[InKey][0];
        if (count > 0)
        {
            if (count == 1)
            {
                // Last copy is leaving, so the variable is reused to hold the freed slot. Example:
                // packed [5,9,2], removing 5 frees slot 0, size drops to 2, key 2 moves into slot
                // 0 with its stored position set to 0, giving [2,9].
                count = keyArray[InKey][1];
                size--;
                if (count != size)
                {
                    int tempKey = valueArray[size];
                    valueArray[count] = tempKey;
                    keyArray[tempKey][1] = count;
                }
            }
            keyArray[InKey][0]--;
        }
    }

    /// <summary>
    /// 给与新的key 类似索引的替换
    /// </summary>
    public void ChangeKey(int InOldKey, int InNewKey)
    {
        // Both keys are checked before anything changes, so a bad new key never leaves the old one
        // removed.
        if (0 > InOldKey || InOldKey >= capacity || 0 > InNewKey || InNewKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InOldKey + "    " + InNewKey + "    " + size + "    " + capacity);
            return;
        }
        Remove(InOldKey);
        Add(InNewKey);
    }

    /// <summary>
    /// 是否存储这个key
    /// </summary>
    public bool ContainsKey(int InKey)
    {
        if (0 > InKey || InKey >= capacity)
        {
            Debug.LogError("E    contains key index out of Range    E    " + InKey);
            return false;
        }
        return 0 != keyArray[InKey][0];
    }

    /// <summary>
    /// 获取某个牌值
    /// </summary>
    public int this[int InIndex]
    {
        get
        {
            if (0 > InIndex || InIndex >= size)
            {
                Debug.LogError("E    Get value index out of Range    E    " + InIndex + "    E    " + ToString());
                return UnityEngine.Random.Range(1, 52);
            }
            return valueArray[InIndex];
        }
    }

    /// <summary>
    /// 调试用
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        string result = "<Length = " + size + ">";
        for (int i = 0; i < size; i++)
        {
            result += CardUtility.GetCardStr(valueArray[i]);
        }
        return result;
    }
}
