/*
 * Drives one milestone wheel button: InitData looks up the milestone for the index and planet and
 * picks a Spine state, and only an unlocked wheel not yet played reports clicks, passing its index
 * and milestone to the given callback.
 */
using System;
using Assets.Scripts.Data;
using Framework.SQLite3;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gamelogic
{
    public class ItemStone : MonoBehaviour
    {
        private SkeletonAnimation wheelBtn;//转盘样式

        private MileStone mileStone;
        private int index;
        private Action<int, MileStone> callback ;
        void Awake()
        {
            wheelBtn = transform.Find("Wheel_btn").GetComponent<SkeletonAnimation>();
        }

        public void InitData(int InIndex , int planetId , Action<int,MileStone> milestoneClick)
        {   
            index = InIndex;
            callback = milestoneClick;
            mileStone = StaticData.GetInstance().GetMileStone(index, planetId);
            
            // No milestone for this slot, so the item is hidden.
            if (mileStone == null)
            {
                gameObject.SetActive(false);
                return;
            }
            // Cleared before the state check so reused items do not stack listeners; only the
            // playable state adds one back.
            GetComponent<Button>().onClick.RemoveAllListeners();
            
            if (mileStone.UnlockLevel > Player.Instance.Level)
            {
                wheelBtn.state.SetAnimation(0, "rabbit_1", false);
            }
            else
            {
                if (Framework.SQLite3.DynamicData.GetInstance().EverPlayWheel(mileStone.UnlockLevel))
                {
                    wheelBtn.state.SetAnimation(0, "rabbit_4", false);
                }
                else
                {
                    wheelBtn.state.SetAnimation(0, "rabbit_2", true);
                    GetComponent<Button>().onClick.AddListener(OnClick);
                }
               
            }
        }
        
        public void PlayLock()
        {
            // Returns when Awake has not yet found the animation.
            if (null == wheelBtn)
            {
                return;
            }
            // Plays the lock animation and drops the click listener so the wheel cannot be opened
            // again.
            wheelBtn.state.SetAnimation(0, "rabbit_3", false);

            GetComponent<Button>().onClick.RemoveAllListeners();
        }
        /// <summary>
        /// 点击触发
        /// </summary>
        public void OnClick()
        {
            if (null != callback)
            {
                callback(index , mileStone);
            }
        }
    }
}
