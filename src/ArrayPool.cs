using System;
using System.Collections.Generic;

/// <summary>
/// 自定义对象池
/// </summary>
public class ArrayPool<T> where T : class, new()
{
    /// <summary>
    /// 单例模式
    /// </summary>
    private static ArrayPool<T> instance;

    /// <summary>
    /// 队列方式 先进先出
    /// </summary>
    private Queue<T> pool;

    /// <summary>
    /// 初始化操作
    /// </summary>
    private Action<T> onInitAction;
    /// <summary>
    /// 回收操作
    /// </summary>
    private Action<T> onBackAction;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ArrayPool()
    {
        // The pool starts with room for 10 and grows when needed. Get hands out queued objects
        // first-in first-out.
        pool = new Queue<T>(10);
    }

    /// <summary>
    /// 设置初始化方法
    /// </summary>
    /// <param name="InOnInitAction">初始化方法</param>
    public void SetInitAction(Action<T> InOnInitAction)
    {
        this.onInitAction = InOnInitAction;
    }
    /// <summary>
    /// 设置回收方法
    /// </summary>
    /// <param name="InOnBackAction">回收方法</param>
    public void SetBackAction(Action<T> InOnBackAction)
    {
        this.onBackAction = InOnBackAction;
    }

    /// <summary>
    /// 获取单例类
    /// </summary>
    public static ArrayPool<T> Instance
    {
        get
        {
            // This lazy singleton is not locked, so it is meant to be used only from the main
            // thread.
            if (ArrayPool<T>.instance == null)
            {
                ArrayPool<T>.instance = new ArrayPool<T>();
            }
            return ArrayPool<T>.instance;
        }
    }

    /// <summary>
    /// 从对象池获取数据，如果对象池为空，new出来
    /// </summary>
    /// <returns>对象类型</returns>
    public T Get()
    {
        // An empty pool makes a new object, so Get never returns null.
        T t = pool.Count <= 0 ? new T() : pool.Dequeue();
        //初始化数据
        if (null != onInitAction)
        {
            onInitAction(t);
        }
        return t;
    }

    /// <summary>
    /// 回收对象
    /// </summary>
    /// <param name="InT">对象类型</param>
    public void Back(T InT)
    {
        // Null is ignored. Nothing checks for duplicates, so returning the same object twice
        // queues it twice.
        if (null != InT)
        {
            if (null != onBackAction)
            {
                // The back action runs before the object is queued, so the next Get receives an
                // object that is already reset.
                onBackAction(InT);
            }
            pool.Enqueue(InT);
        }
    }
}
