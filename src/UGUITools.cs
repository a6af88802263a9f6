using UnityEngine;

/// <summary>
/// 扩展
/// </summary>
public static class UGUITools
{
    #region 添加子节点
    /// <summary>
    /// 添加子节点
    /// </summary>
    /// <param name="InObj"></param>
    /// <param name="InParent"></param>
    /// <returns></returns>
    public static GameObject AddChild(this Object InObj, Transform InParent)
    {
        if (null != InObj)
        {
            // A prefab that is not a GameObject casts to null, so the other overload returns null
            // without parenting anything.
            return AddChild(Object.Instantiate(InObj) as GameObject, InParent);
        }
        return null;
    }

    /// <summary>
    /// 添加子节点
    /// </summary>
    /// <param name="InObj"></param>
    /// <param name="InParent"></param>
    /// <returns></returns>
    public static GameObject AddChild(Object InObj, GameObject InParent)
    {
        // A null parent is passed on as a null transform, so the child is placed at the scene
        // root.
        return AddChild(InObj, (null != InParent) ? InParent.transform : null);
    }

    /// <summary>
    /// 添加子节点
    /// </summary>
    /// <param name="InGo"></param>
    /// <param name="InParent"></param>
    /// <returns></returns>
    public static GameObject AddChild(this GameObject InGo, Transform InParent)
    {
        if (null != InGo)
        {
            var transform = InGo.transform;
            // SetParent keeps world position by default; the local resets below then place the
            // object at the parent's origin with unit scale.
            transform.SetParent(InParent);
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;
        }
        return InGo;
    }

    /// <summary>
    /// 添加子节点
    /// </summary>
    /// <param name="InGo"></param>
    /// <param name="InParent"></param>
    /// <returns></returns>
    public static GameObject AddChild(GameObject InGo, GameObject InParent)
    {
        return AddChild(InGo, (null != InParent) ? InParent.transform : null);
    }

    /// <summary>
    /// 添加子节点
    /// </summary>
    /// <param name="InObj"></param>
    /// <param name="InParent"></param>
    /// <param name="InPos"></param>
    /// <param name="InScale"></param>
    /// <param name="InRotation"></param>
    /// <param name="InIndex"></param>
    /// <returns></returns>
    public static GameObject AddChild(Object InObj, Transform InParent, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InIndex = int.MaxValue)
    {
        if (null != InObj)
        {
            return AddChild(Object.Instantiate(InObj) as GameObject, InParent, InPos, InScale, InRotation, InIndex);
        }
        return null;
    }

    /// <summary>
    /// 添加子节点
    /// </summary>
    /// <param name="InGo"></param>
    /// <param name="InParent"></param>
    /// <param name="InPos"></param>
    /// <param name="InScale"></param>
    /// <param name="InRotation"></param>
    /// <param name="InIndex"></param>
    /// <returns></returns>
    public static GameObject AddChild(GameObject InGo, Transform InParent, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InIndex = int.MaxValue)
    {
        if (null != InGo)
        {
            var transform = InGo.transform;
            transform.SetParent(InParent);
            transform.localPosition = InPos;
            transform.localScale = InScale;
            transform.localRotation = InRotation;
            switch (InIndex)
            {
                // int.MaxValue, the default, puts the child first, behind its siblings in UI draw
                // order; int.MinValue puts it last, in front.
                case int.MaxValue:
                    transform.SetAsFirstSibling();
                    break;
                case int.MinValue:
                    transform.SetAsLastSibling();
                    break;
                default:
                    // Any other value goes straight to SetSiblingIndex, including negative numbers
                    // and indices past the end.
                    transform.SetSiblingIndex(InIndex);
                    break;
            }
        }
        return InGo;
    }
    #endregion

    /// <summary>
    /// 自定义父节点添加
    /// </summary>
    /// <param name="InSelf"></param>
    /// <param name="InParent"></param>
    /// <param name="InWordPositionStay"></param>
    public static void SetCustomerParent(this Transform InSelf, Transform InParent, bool InWordPositionStay = false)
    {
        // With InWordPositionStay false, the local transform is reset after parenting so the
        // object lands at the parent's origin; with true, the world placement is kept.
        InSelf.SetParent(InParent, InWordPositionStay);

        if (!InWordPositionStay)
        {
            InSelf.localPosition = Vector3.zero;
            InSelf.localScale = Vector3.one;
            InSelf.localRotation = Quaternion.identity;
        }
    }
}
