/*
 * Fills two scroll panels from the static data, one with avatar items and one with border items,
 * and lets the player pick from each. Init rebuilds both panels from scratch. Each owned entry
 * gets a click handler that writes the chosen id through a setter passed in by Init, then calls
 * Init again so the tick marks move to the new choice. Entries that are not owned show a lock and
 * get no handler.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// 头像设置: avatars and avatar borders; an owned one (or the default) becomes the player's
    /// IconId or BorderId when tapped, the others show locked.
    /// </summary>
    public class PhotoController : MonoBehaviour
    {
        private Transform photoPanel;
        private Transform borderPanel;
        private GameObject itemPrefab;

        void Awake()
        {
            photoPanel = transform.Find("animator/root/PhotoScroll/Panel");
            borderPanel = transform.Find("animator/root/BorderScroll/Panel");
            itemPrefab = Resources.Load("prefab/Item_photo") as GameObject;
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        public void Init()
        {
            // The lambdas tell InitPanel which Player field to write, so one routine serves both
            // panels.
            InitPanel(photoPanel, StaticData.GetInstance().GetPhotoItem(), Player.Instance.IconId, Constants.ICONID_DEFAULT, id => Player.Instance.IconId = id);
            InitPanel(borderPanel, StaticData.GetInstance().GetPhotoBorderItem(), Player.Instance.BorderId, Constants.BORDERID_DEFAULT, id => Player.Instance.BorderId = id);
        }

        private void InitPanel(Transform panel, List<Item> items, int currentId, int defaultId, Action<int> choose)
        {
            // Earlier entries are cleared first; without this, each rebuild after a pick would add
            // a second copy of every item.
            panel.clearPanel();
            for (int i = 0; i < items.Count; i++)
            {
                // Copied into a per-iteration local so each click closure keeps its own entry's
                // id, not the shared loop variable.
                int id = items[i].ID;
                Transform item = Instantiate(itemPrefab).transform;
                item.SetParent(panel, false);
                item.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/figure/" + items[i].Icon, typeof(Sprite)) as Sprite;
                item.Find("Image_check").gameObject.SetActive(id == currentId);
                // Owned counts stock or a subscription unlock.
                bool owned = id == defaultId || DynamicData.GetInstance().ContainsItemTmp(id);
                item.Find("Lock").gameObject.SetActive(!owned);
                if (owned)
                {
                    // The panel is rebuilt on every click, so each freshly made entry gets exactly
                    // one listener and handlers never pile up.
                    item.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                        choose(id);
                        Init();
                    });
                }
            }
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
