/*
 * A debug GUI button that logs 100 results of Utility.RandomWithWeight over values 1 to 6 with
 * weights summing to 100, using Debug.LogError.
 */
using UnityEngine;

namespace Framework.Tools 
{
    public class Test : MonoBehaviour
    {
        void OnGUI()
        {
            if (GUILayout.Button("RandomWithWeight"))
            {
                int[] TestValues = new int[] { 1, 2, 3, 4, 5, 6 };
                int[] TestWeights = new int[] { 1, 14, 15, 40, 25, 5 };
                for (int i = 0; i < 100; i++)
                {
                    Debug.LogError(Utility.RandomWithWeight(TestValues, TestWeights));
                }
            }
        }
    }
}
