using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// One Facebook friend on the invite board; a tap toggles the selection tick.
    /// </summary>
    public class ItemFriend : MonoBehaviour
    {
        public bool isSelect;
        private FriendAll friend;
        private GameObject iconCheck;

        void Awake()
        {
            iconCheck = transform.Find("icon_check").gameObject;
            GetComponent<Button>().onClick.AddListener(() => changeSelect(!isSelect));
        }

        public void initItem(FriendAll inFriend)
        {
            friend = inFriend;
            changeSelect(false);
        }

        public string getFriendFBId()
        {
            return friend.fb_id;
        }

        /// <summary>
        /// 标记已邀请: the friend is left out of the board until the daily reset.
        /// </summary>
        public void RequestFriend()
        {
            friend.isSend = 1;
            DynamicData.GetInstance().Update(friend);
        }

        public void changeSelect(bool select)
        {
            isSelect = select;
            iconCheck.SetActive(select);
        }
    }
}
