/*
 * Deals card ids without repeats from a shuffled deck, and can bias a draw toward ranks next to
 * cards already held. numArray is the shuffled order read from head onward, stateArray flags which
 * ids are still free, and originArray lists each rank's four ids (row r holds r, r+13, r+26, r+39)
 * so a rank can be turned back into a card. When nothing is free the deck resets and reshuffles.
 * Hands are AlgorithmArray objects from the shared pool, reset when handed back. SetAddCard must
 * run before GetCard is asked for an added card, which then comes from a separate deck.
 */
using Framework;
using Framework.Tools;
using UnityEngine;
/// <summary>
/// 动态产生牌算法
/// </summary>
public class DynamicAlgorithm
{
    /// <summary>
    /// 固定牌组
    /// </summary>
    private int[][] originArray;
    /// <summary>
    /// 状态控制
    /// </summary>
    private bool[] stateArray;
    /// <summary>
    /// 存储调换结果
    /// </summary>
    private int[] numArray;

    /// <summary>
    /// 当前可用卡牌数
    /// </summary>
    private int usableCardLength;

    /// <summary>
    /// 队列对象池
    /// </summary>
    private ArrayPool<AlgorithmArray> pool;

    /// <summary>
    /// 当前索引
    /// </summary>
    private int head;

    /// <summary>
    /// 增加卡牌计算
    /// </summary>
    private AddCardAlgorithm _addCardAlgorithm;

    /// <summary>
    /// 构造函数
    /// </summary>
    public DynamicAlgorithm()
    {
        pool = ArrayPool<AlgorithmArray>.Instance;
        // The pool is a shared singleton, so each new instance sets the same reset-on-return
        // action.
        pool.SetBackAction((array) => { array.Reset(); });
        stateArray = new bool[ConstData.CardCount];
        numArray = new int[ConstData.CardCount];
        usableCardLength = ConstData.CardCount;
        originArray = new int[][]
        {
            new int[]{ 0, 13, 26, 39 },
            new int[]{ 1, 14, 27, 40 },
            new int[]{ 2, 15, 28, 41 },
            new int[]{ 3, 16, 29, 42 },
            new int[]{ 4, 17, 30, 43 },
            new int[]{ 5, 18, 31, 44 },
            new int[]{ 6, 19, 32, 45 },
            new int[]{ 7, 20, 33, 46 },
            new int[]{ 8, 21, 34, 47 },
            new int[]{ 9, 22, 35, 48 },
            new int[]{ 10, 23, 36, 49 },
            new int[]{ 11, 24, 37, 50 },
            new int[]{ 12, 25, 38, 51 },
        };
        this.Reset();
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // Every id becomes free again and the order restarts from the identity before being
        // shuffled.
        usableCardLength = ConstData.CardCount;
        //设置为可用状态
        for (int i = 0; i < ConstData.CardCount; i++)
        {
            stateArray[i] = true;
            numArray[i] = i;
        }
        head = 0;
        this.SwapArray();
    }

    /// <summary>
    /// 重新调换牌组数据
    /// </summary>
    private void SwapArray()
    {
        // Undealt entries from head up to usableCardLength are first shifted to the front, so only
        // they are shuffled and dealt cards stay out. Example: head 10 with 52 usable moves
        // entries 10..51 into slots 0..41 and shuffles those 42.
        int length = usableCardLength;
        if (0 != head)
        {
            length -= head;
            for (int i = 0; i < length; i++)
            {
                numArray[i] = numArray[head + i];
            }
        }
        // Each position i swaps with a random position from 0 to i-1, since Random.Range with int
        // arguments excludes its upper bound.
        for (int i = length - 1; i > 0; i--)
        {
            Utility.SwapNumber(ref numArray[i], ref numArray[UnityEngine.Random.Range(0, i)]);
        }
        head = 0;
    }

    /// <summary>
    /// 获取一个数据
    /// </summary>
    private int GetNumber()
    {
        // Ids already taken by the biased path in GetCard stay in numArray, so they are skipped
        // here by their flag.
        while (head < usableCardLength)
        {
            if (stateArray[numArray[head]])
            {
                break;
            }
            head++;
        }

        // With nothing free, the whole deck is reset and drawing retries on the fresh shuffle,
        // where every id is free.
        if (head == usableCardLength)
        {
            this.Reset();
            return this.GetNumber();
        }

        int temp = numArray[head];
        stateArray[temp] = false;
        head++;
        return temp;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="InArray"></param>
    private void SetNumber(AlgorithmArray InArray)
    {
        int length = InArray.Count;
        // Cards go back into dealt slots just below head, so this happens only when at least as
        // many slots have been dealt as there are cards; otherwise nothing is returned. Example:
        // head 10 and three cards fill slots 9, 8 and 7, head becomes 7, and the shuffle mixes
        // them with the undealt rest.
        if (length <= head)
        {
            for (int i = 0; i < length; i++)
            {
                head--;
                numArray[head] = InArray[i];
                stateArray[InArray[i]] = true;
            }
            this.SwapArray();
        }
    }

    /// <summary>
    /// 获取卡牌
    /// </summary>
    /// <param name="InCards">已存储的卡牌</param>
    /// <param name="InIsAddCard">是否进行了增加卡牌操作，调用GetCards前面必须进行了SetAddCard</param>
    /// <param name="InIsDynamicOn">是否启用动态算法，为true</param>
    /// <returns></returns>
    public int GetCard(bool InIsDynamicOn, AlgorithmArray InCards = null, bool InIsAddCard = false)
    {
        int result = -1;
        if (InIsAddCard)
        {
            //调用后，需要再获取52张数据总量，不进行增加数据处理后，会导致统计错误牌数
            result = _addCardAlgorithm.GetCard(InCards);
        }
        else if (InIsDynamicOn)
        {
            //动态获取 返回-1表示没有数据
            int count = InCards.Count;
            if (count > 0)
            {
                // With n held cards the biased path is tried with chance n/(n+2), for example 3 in
                // 5 for three cards.
                if (UnityEngine.Random.Range(0, count + 2) < count)
                {
                    int index = UnityEngine.Random.Range(0, count);
                    // A random held card gives a rank 0 to 12, which then moves one step down or
                    // up at random.
                    index = InCards[index] % 13;
                    index += UnityEngine.Random.Range(0, 2) != 0 ? -1 : 1;
                    // Ranks wrap: -1 becomes 12 and 13 becomes 0. Example: held card 27 has rank
                    // 1; stepping up gives 2, and suit column 3 gives card 41.
                    index = index >= 0 ? index <= 12 ? index : 0 : 12;
                    int color = UnityEngine.Random.Range(0, 4);
                    result = originArray[index][color];
                    // The neighbour is taken only if still free; otherwise the draw falls back to
                    // the deck. The deck cursor does not move here, so GetNumber later skips this
                    // id by its flag.
                    if (stateArray[result])
                    {
                        stateArray[result] = false;
                    }
                    else
                    {
                        result = -1;
                    }
                }
            }
        }
        if (-1 == result)
        {
            result = this.GetNumber();
        }
        return result;
    }

    /// <summary>
    /// 获取指定数量的牌
    /// </summary>
    /// <param name="InCount">指定数量</param>
    /// <returns></returns>
    public AlgorithmArray GetCards(int InCount)
    {
        // The array comes from the pool, so it may be a reused one that the back action already
        // reset.
        AlgorithmArray array = pool.Get();
        for (int i = 0; i < InCount; i++)
        {
            array.Add(GetNumber());
        }
        return array;
    }

    /// <summary>
    /// 交换当前卡牌数组内容，更换后建议调用Back方法清除当前值
    /// </summary>
    /// <returns></returns>
    public AlgorithmArray SwapCards(AlgorithmArray InCards)
    {
        // Held cards return to the deck before replacements are drawn, so a replacement can be one
        // of the cards just given up.
        this.SetNumber(InCards);
        return this.GetCards(InCards.Count);
    }

    /// <summary>
    /// 获取一个空的集合
    /// </summary>
    /// <returns></returns>
    public AlgorithmArray GetEmptyArray()
    {
        return pool.Get();
    }

    /// <summary>
    /// 回收卡牌
    /// </summary>
    /// <param name="InAlgorithm"></param>
    public void Back(AlgorithmArray InAlgorithm)
    {
        pool.Back(InAlgorithm);
    }

    /// <summary>
    /// 设置增加卡牌的算法
    /// </summary>
    /// <param name="InLeftCardCount">手上剩余牌</param>
    /// <param name="InAddCardCount">增加牌数量</param>
    public void SetAddCard(int InLeftCardCount, int InAddCardCount)
    {
        // Each call starts a fresh add-card deck that shares originArray with this dealer but
        // keeps its own free flags and order.
        _addCardAlgorithm = new AddCardAlgorithm(InLeftCardCount, InAddCardCount, ref originArray);
    }

    /// <summary>
    /// 增加牌算法
    /// </summary>
    private class AddCardAlgorithm
    {
        /// <summary>
        /// 可用卡牌组合
        /// </summary>
        private int[][] usableCardArray;
        /// <summary>
        /// 增加卡牌数量
        /// </summary>
        private int[] addCardArray;
        /// <summary>
        /// 增加卡牌计数
        /// </summary>
        private int addCardIndex;

        /// <summary>
        /// 总可用卡牌
        /// </summary>
        private bool[] stateArray;

        private int[] numArray;

        private int head;

        public AddCardAlgorithm(int InLeftCardCount, int InAddCardCount, ref int[][] RefUsableCardArray)
        {
            usableCardArray = RefUsableCardArray;
            stateArray = new bool[ConstData.CardCount];
            numArray = new int[ConstData.CardCount];
            for (int i = 0; i < ConstData.CardCount; i++)
            {
                stateArray[i] = true;
                numArray[i] = i;
            }
            // The add-card deck is shuffled the same way as the main one, swapping each position
            // with a random earlier one.
            for (int i = 51; i > 0; i--)
            {
                Utility.SwapNumber(ref numArray[i], ref numArray[UnityEngine.Random.Range(0, i)]);
            }
            // Cards left in hand set how many added cards are chosen near held ranks: five gives
            // three, four gives three or two at random, three gives two, one or two give one, any
            // other count gives three.
            switch (InLeftCardCount)
            {
                case 5:
                    addCardArray = this.GetCardIndex(3, InAddCardCount);
                    break;
                case 4:
                    addCardArray = this.GetCardIndex(UnityEngine.Random.Range(0, 2) != 0 ? 3 : 2, InAddCardCount);
                    break;
                case 3:
                    addCardArray = this.GetCardIndex(2, InAddCardCount);
                    break;
                case 2:
                case 1:
                    addCardArray = this.GetCardIndex(1, InAddCardCount);
                    break;
                default:
                    addCardArray = this.GetCardIndex(3, InAddCardCount);
                    break;
            }

            head = 0;
            addCardIndex = 0;
        }

        /// <summary>
        /// Marks InNeedCount distinct random slots out of InTotalCount with 1, using a partial
        /// Fisher–Yates pick. Example: need 2 of 5 might give [0,1,0,0,1]. Needing more than
        /// InTotalCount marks them all.
        /// </summary>
        private int[] GetCardIndex(int InNeedCount, int InTotalCount)
        {
            int[] tempArray = new int[InTotalCount];
            int[] result = new int[InTotalCount];
            int i;
            for (i = 0; i < InTotalCount; i++)
            {
                tempArray[i] = i;
            }

            int index = InTotalCount;
            for (i = 0; i < InNeedCount && i < InTotalCount; i++)
            {
                int currentIndex = UnityEngine.Random.Range(0, index);
                index--;
                result[tempArray[currentIndex]] = 1;
                if (currentIndex != index)
                {
                    // The last live entry moves into the chosen slot so it stays pickable while
                    // the range shrinks. Example: with 5 slots, picking position 1 marks slot 1
                    // and leaves choices 0, 4, 2, 3.
                    tempArray[currentIndex] = tempArray[index];
                }
            }
            return result;
        }

        /// <summary>
        /// 返回增加的卡牌
        /// </summary>
        /// <param name="InAlgorithmArray">已存储的卡牌</param>
        /// <returns>新算法的卡牌</returns>
        public int GetCard(AlgorithmArray InAlgorithmArray)
        {
            int arrayNum = InAlgorithmArray.Count;
            int i;
            for (i = 0; i < arrayNum; i++)
            {
                // Held cards are marked taken in this deck so no path below hands out one already
                // in hand; the marks stay set for later calls.
                stateArray[InAlgorithmArray[i]] = false;
            }

            int result;
            // addCardIndex walks the plan from GetCardIndex, one entry per added card: 0 draws
            // from this deck, 1 picks a neighbour of a held rank.
            if (0 == addCardArray[addCardIndex])
            {
                while (head < ConstData.CardCount)
                {
                    if (stateArray[numArray[head]])
                    {
                        break;
                    }
                    head++;
                }
                result = numArray[head];
                stateArray[result] = false;
                head++;
            }
            else
            {
                //获取一个
                int index = InAlgorithmArray[UnityEngine.Random.Range(0, arrayNum)] % 13;
                result = -1;
                //试4次随机获取随机一个
                for (int k = 0; k < 4; k++)
                {
                    // Each try moves one more step up or down from the previous try's rank, so the
                    // search drifts from the starting rank; ranks wrap 13 to 0 and -1 to 12.
                    index += UnityEngine.Random.Range(0, 2) != 0 ? 1 : -1;
                    index = index <= 12 ? index >= 0 ? index : 12 : 0;
                    int temp = usableCardArray[index][UnityEngine.Random.Range(0, 4)];
                    if (stateArray[temp])
                    {
                        stateArray[temp] = false;
                        result = temp;
                        break;
                    }
                }
                //如果未生成则按循环获取
                if (-1 == result)
                {
                    // If the random tries fail, eight fixed probes start from where those tries
                    // stopped: four steps down using suit columns 0 to 3, then four steps back up
                    // using columns 0 to 3. Example: from rank 5 it checks 4, 3, 2, 1, then 2, 3,
                    // 4, 5.
                    for (int k = 0; k < 8; k++)
                    {
                        index += k / 4 != 0 ? 1 : -1;
                        index = index <= 12 ? index >= 0 ? index : 12 : 0;
                        int temp = usableCardArray[index][k % 4];
                        if (stateArray[temp])
                        {
                            stateArray[temp] = false;
                            result = temp;
                            break;
                        }
                    }
                }
                //如果未生成则按流程获取
                if (-1 == result)
                {
                    // As a last resort the next free id in this deck's own order is used.
                    while (head < ConstData.CardCount && !stateArray[numArray[head]])
                    {
                        head++;
                    }
                    result = numArray[head];
                    stateArray[result] = false;
                    head++;
                }
            }
            addCardIndex++;
            return result;
        }
    }
}
