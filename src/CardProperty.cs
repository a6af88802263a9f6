using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 卡牌挂载脚本
/// </summary>
public class CardProperty : MonoBehaviour
{
    /// <summary>
    /// 是否激活该功能
    /// </summary>
    public bool IsShow;
    /// <summary>
    /// 功能类型
    /// </summary>
    public CardType Type;
    /// <summary>
    /// 关卡等级
    /// </summary>
    public int Level;
    /// <summary>
    /// 卡牌点数
    /// </summary>
    public int Card;

    /// <summary>
    /// 调试
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Only the flag and type appear here; Level and Card are left out.
        return IsShow + ", " + Type;
    }
}
