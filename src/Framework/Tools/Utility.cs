using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Framework.Tools
{
    public static class Utility
    {
        public static void SwapNumber(ref int InA, ref int InB)
        {
            int tmp = InA;
            InA = InB;
            InB = tmp;
        }

        /// <summary>
        /// InCount distinct numbers from [InMin, InMax), in ascending order.
        /// </summary>
        public static int[] RandomIndex(int InMin, int InMax, int InCount)
        {
            int[] all = new int[InMax - InMin];
            for (int i = 0; i < all.Length; i++)
            {
                all[i] = InMin + i;
            }
            for (int i = 0; i < InCount; i++)
            {
                SwapNumber(ref all[i], ref all[Random.Range(i, all.Length)]);
            }
            int[] result = new int[InCount];
            Array.Copy(all, result, InCount);
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// A number from InMin to InMax, both included.
        /// </summary>
        public static int GetRandomForInterval(int InMin, int InMax)
        {
            return Random.Range(InMin, InMax + 1);
        }

        /// <summary>
        /// One of InValues, picked with the weight at the same index.
        /// </summary>
        public static int RandomWithWeight(int[] InValues, int[] InWeights)
        {
            return RandomWithWeight(InValues, Array.ConvertAll(InWeights, w => (float)w));
        }

        public static int RandomWithWeight(int[] InValues, float[] InWeights)
        {
            float total = 0;
            for (int i = 0; i < InWeights.Length; i++)
            {
                total += InWeights[i];
            }
            float value = Random.Range(0f, total);
            for (int i = 0; i < InValues.Length - 1; i++)
            {
                value -= InWeights[i];
                if (value < 0)
                {
                    return InValues[i];
                }
            }
            return InValues[InValues.Length - 1];
        }

        /// <summary>
        /// A new list with the same elements; null gives null.
        /// </summary>
        public static List<T> CloneListSerializable<T>(List<T> InList)
        {
            return null == InList ? null : new List<T>(InList);
        }

        public static bool IsStringArrayEqual(string[] InA, string[] InB)
        {
            if (InA == InB)
            {
                return true;
            }
            if (null == InA || null == InB || InA.Length != InB.Length)
            {
                return false;
            }
            for (int i = 0; i < InA.Length; i++)
            {
                if (InA[i] != InB[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Destroys every child of the panel.
        /// </summary>
        public static void clearPanel(this Transform InPanel)
        {
            for (int i = InPanel.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(InPanel.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Moves the pivot and the position together, so the rect stays where it is on screen.
        /// </summary>
        public static void ResetPivot(this RectTransform InRect, Vector2 InPivot)
        {
            Vector2 size = InRect.rect.size;
            Vector2 delta = InPivot - InRect.pivot;
            InRect.pivot = InPivot;
            InRect.localPosition += InRect.localRotation * Vector3.Scale(new Vector3(delta.x * size.x, delta.y * size.y, 0f), InRect.localScale);
        }

        /// <summary>
        /// Scale that stretches a design of InWidth x InHeight over the screen, for a canvas that
        /// matches width (true) or height (false).
        /// </summary>
        public static Vector3 GetScreenFitFactor(float InWidth, float InHeight, bool InMatchWidth)
        {
            float aspect = (float)Screen.width / Screen.height;
            return InMatchWidth ? new Vector3(1f, InWidth / aspect / InHeight, 1f) : new Vector3(InHeight * aspect / InWidth, 1f, 1f);
        }

        public static Vector2 TransformToCanvasLocalPosition(Transform InTrans, Canvas InCanvas)
        {
            return InCanvas.transform.InverseTransformPoint(InTrans.position);
        }
    }
}
