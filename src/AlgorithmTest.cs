/*
 * Shows an on-screen button that stress-tests the card dealer. Starting from an empty pooled set,
 * it draws 8000 cards, choosing dynamic or plain dealing at random from the current hand each
 * time. It adds each card, removes a random held card half the time, and logs the final hand.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 算法测试挂载对象
/// </summary>
public class AlgorithmTest : MonoBehaviour
{
    /// <summary>
    /// 存储卡牌点数
    /// </summary>
    private int[] cards;
    private void Start()
    {
    }
    private void OnGUI()
    {
        if (GUILayout.Button("<-->"))
        {
            DynamicAlgorithm dynamicAlgorithm = new DynamicAlgorithm();
            AlgorithmArray array = dynamicAlgorithm.GetCards(0);
            for (int j = 0; j < 8000; j++)
            {
                int card = dynamicAlgorithm.GetCard(Random.Range(0, 2) == 0, array);
                array.Add(card);
                if (Random.Range(0, 2) == 0)
                {
                    array.Remove(array[Random.Range(0, array.Count)]);
                }
            }
            Debug.LogError(array);
        }
        if (GUILayout.Button(">--<"))
        {
        }
    }
}
