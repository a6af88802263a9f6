/*
 * Builds and drives the level-selection map for the current planet. It loads a layout asset,
 * creates level and milestone prefabs under the map containers, places the player's figure icon,
 * and turns and shifts the map panel toward it. StartMap is the entry point: it builds the map at
 * once and, after the given delay, places the figure and refreshes its portrait and border. After
 * a successful level the figure may tween from the previous level to the current one unless a
 * sale, rating or Facebook popup is due. Those popups then run as a chain, each handing the next
 * as its callback. While isFigureMoving is set, level and milestone clicks are ignored.
 */
using Facebook.Unity;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.define;
using Assets.Scripts.Gamelogic;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController  {
    public class MapController : MonoBehaviour {
        #region 关卡地图属性
        public Camera Camera;                            //摄像机
        private Transform levelMap;                      //关卡地图对象
        private Transform mapLv;                         //关卡地图父容器
        private Transform mileStone;                     //星球地图父容器
        private Transform figureIcon;                    //人物图标
        private Transform panelItem;                     //上下地图父容器
        private Transform bgSelect;                      //要求任务spine
        private Image imageFace;
        private Image iconBorder;
        private Image bgGuang;
        private Image bgGuang2;
        private GameObject canvas;
        private SaleBundle saleBundle;
        /// <summary>
        /// Offset from a level marker to the figure in the level's own frame; it is rotated by the
        /// level's rotation before being added, so at 0° the figure sits 140 units above the level
        /// and at 90° about z it sits 140 units to the left.
        /// </summary>
        private Vector3 move_pos = new Vector3(0f, 140f, 0f);
        /// <summary>
        /// Level records for the current planet; CreateLevel reads entry i for layout entry i, so
        /// this list needs at least as many entries as the layout has level slots.
        /// </summary>
        private List<Level> levels = new List<Level>();
        /// <summary>
        /// Screen width in design units at the fixed design height; for example, a 2:1 screen gives
        /// twice BASE_HEIGHT.
        /// </summary>
        private float realWidth;                        //设备宽度

        /// <summary>
        /// Duration in seconds of each figure tween and of the WaitComplete delay that ends it, so
        /// a larger value means a slower move.
        /// </summary>
        public float MoveSpeed = 0.8f;

        private bool isPopSale;
        private bool isPopRate;
        private bool isPopFb;
        /// <summary>
        /// Set by MoveFigure and cleared by WaitComplete, EnterNextLevel or StartMap; while it is
        /// set, level and milestone clicks are dropped.
        /// </summary>
        private bool isFigureMoving = false;            //人物是否在移动
        #endregion

        #region 生命周期
        /// <summary>
        /// Resolves the map's children by fixed hierarchy paths, so a renamed or missing child
        /// throws here. Both panels are sized to 3840 minus the visible width: realWidth 1920 gives
        /// 1920, and realWidth 2400 gives 1440.
        /// </summary>
        void Awake() {
            canvas = GameObject.Find("MapCanvas");
            Transform itemTrans = transform.Find("MapScroll/Panel");
            panelItem = itemTrans.Find("Item");
            levelMap = panelItem.Find("LevelMap");

            bgSelect = levelMap.Find("BGselect");
            bgGuang = itemTrans.Find("bg_guang").GetComponent<Image>();
            bgGuang2 = itemTrans.Find("bg_guang/bg_guang2").GetComponent<Image>();
            realWidth = Screen.width * Constants.BASE_HEIGHT / Screen.height;
            itemTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(3840 - realWidth, 1080);

            panelItem.GetComponent<RectTransform>().sizeDelta = new Vector2(3840 - realWidth, 1080);
            panelItem.localPosition = new Vector3(0f, panelItem.localPosition.y, 0f);
            mapLv = levelMap.Find("Maps");
            mileStone = levelMap.Find("MileStone");
            figureIcon = panelItem.Find("LevelMap/Figure_Icon");
            imageFace = figureIcon.Find("Image_Face").GetComponent<Image>();
            iconBorder = figureIcon.Find("Image").GetComponent<Image>();
        }

        public void StartMap(float moveTime=0f){
            // Cleared here so clicks work again even when a WaitComplete from an earlier move
            // never ran to its end.
            isFigureMoving = false;

            // 加载地图场景
            MainFrontController.Instance.LoadMapScene();
            StartCoroutine(InitMap(moveTime));
        }

        /// <summary>
        /// Level objects are built at once, but the figure and popups wait moveTime seconds of
        /// scaled time. The same id is passed as old and new value because the handlers only read
        /// the new one.
        /// </summary>
        IEnumerator InitMap(float moveTime) {            
            LoadMap();
            yield return new WaitForSeconds(moveTime);
           
            InitFigurePos();
            UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
            UpdateBorder(Player.Instance.BorderId, Player.Instance.BorderId);
        }

        /// <summary>
        /// Player change handlers receive old and new values as objects. The Facebook handlers show
        /// the profile picture on login and restore the item icon on logout.
        /// </summary>
        private void OnEnable() {
            //監聽角色領取後要更新的部分
            Player.Instance.Register(PlayerEnum.BorderId, UpdateBorder);
            Player.Instance.Register(PlayerEnum.IconId, UpdatePhoto);

            // 監聽Facebook头像更换
            FacebookSup.FbLoginHandler2 += FbLoginSuccess;
            FacebookSup.FbLogoutHandler += FbLogoutHandler;
        }

        // 当前规则下禁用该控制器时需要手动注销掉注册事件
        private void OnDisable() {            
            //監聽角色領取後要更新的部分
            Player.Instance.UnRegister(PlayerEnum.BorderId, UpdateBorder);
            Player.Instance.UnRegister(PlayerEnum.IconId, UpdatePhoto);

            //监听Facebook 头像更换
            FacebookSup.FbLoginHandler2 -= FbLoginSuccess;
            FacebookSup.FbLogoutHandler -= FbLogoutHandler;
        }

        /// <summary>
        /// 更新角色头像
        /// </summary>
        /// <param name="oldIconId"></param>
        /// <param name="newIconId"></param>
        private void UpdatePhoto(object oldIconId, object newIconId) {
            // newIconId must be a boxed int, otherwise this cast throws.
            int iconId = (int)newIconId;
            // Icon id 0 selects the Facebook picture of the friend at index 0; with no such friend
            // or an empty fb_id, the face image is left as it is.
            if(iconId == 0) {
                //FB头像
                FriendData friend = DynamicData.GetInstance().GetFriendDataByIndex(0);
                if (friend != null && !(friend.fb_id.Equals(string.Empty))) {
                    ImageUtil.Instance.SetHeadImage(friend.fb_id, imageFace);
                }
            } else {
                // Any other id must name an existing item, because its Icon is read without a
                // check; the sprite is loaded from Texture/figure/<Icon>.
                Item item = StaticData.GetInstance().GetItemById(iconId);
                imageFace.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
            }
        }

        /// <summary>
        /// 角色头像框更新
        /// </summary>
        /// <param name="oldIconId"></param>
        /// <param name="newIconId"></param>
        private void UpdateBorder(object oldIconId, object newIconId) {
            // Border sprites use the item's icon name with a _small suffix, so icon b3 loads
            // Texture/figure/b3_small. The border image is looked up again if the cached reference
            // is gone.
            int iconId = (int)newIconId;
            Item item = StaticData.GetInstance().GetItemById(iconId);
            if (iconBorder == null) iconBorder = figureIcon.Find(("Image")).GetComponent<Image>();
            iconBorder.sprite = Resources.Load("Texture/figure/" + item.Icon + "_small", typeof(Sprite)) as Sprite;
        }

        #endregion

        #region 重载地图
        /// <summary>
        /// Rebuilds the map for Constants.planet_index. It reads level and planet data, loads the
        /// layout, and clears old levels and milestones before the null check, so a missing layout
        /// leaves an empty map. It then recolours the glow, swaps the Spine background, and creates
        /// one level per layout entry plus any milestones.
        /// </summary>
        public void LoadMap() {
            // 重新加载并创建当前星球地图
            levels = StaticData.GetInstance().GetLevelsByPlanetIndex(Constants.planet_index);
            Planet planetData = StaticData.GetInstance().GetPlanetByIndex(Constants.planet_index);
            MapInfoCollection mapAsset = LoadCollection("Map_"+planetData.resId);
            ReadyMap();
            ClearMileStone();
            if(null != mapAsset) {
                // MapResource holds three 0-255 channel values split by '|'; "255|128|0" gives the
                // colour (1, 0.502, 0). Fewer than three parts or non-numeric text throws.
                string[] color = planetData.MapResource.Split('|');
                // 设置光背景
                Color nColor = new Color(int.Parse(color[0])/255.0f,int.Parse(color[1])/255.0f,int.Parse(color[2])/255.0f);
                bgGuang.color = nColor;
                bgGuang2.color = nColor;

                // Each planet has its own background skeleton under
                // Spine/BGselect/BGselect_<resId>; Initialize(true) rebuilds the skeleton from the
                // new data before the animation name is set.
                SkeletonAnimation bgSkeleton = bgSelect.GetComponent<SkeletonAnimation>();
                bgSkeleton.skeletonDataAsset = Resources.Load("Spine/BGselect/BGselect_" + planetData.resId + "/SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
                bgSkeleton.Initialize(true);
                bgSkeleton.AnimationName = "animation";
                                
                bool isEventFinished = false;
                string[] levelEvents = null;
                string[] levelState = null;
                string evetIcon = string.Empty;
                // Festival markers apply only while the current timestamp lies between the stored
                // start and end, inclusive; both must use TimeUtil.GetTimeStamp's unit. Without a
                // stored window or an event for this planet, levelEvents stays null and no level
                // shows a marker.
                FestivalTime festivalTime = PlayerPrefsUtility.GetT<FestivalTime>();
                if (festivalTime != null) {                    
                    long sTime = long.Parse(festivalTime.StartTime);
                    long eTime = long.Parse(festivalTime.EndTime);
                    long current = TimeUtil.GetTimeStamp();
                    if (current >= sTime && current <= eTime) {
                        ChristmasEvent chEvent = StaticData.GetInstance().GetChristmasEventByPlanet(planetData.ID);
                        if(chEvent != null) {
                            evetIcon = StaticData.GetInstance().GetItemById(chEvent.ToolID).Icon;
                            Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(planetData.ID);
                            // The festival record for this planet is created and saved the first
                            // time the map is shown inside the window, and reused afterwards.
                            if (festival == null) {                                
                                festival = DynamicData.GetInstance().CreateFestival(chEvent);
                                DynamicData.GetInstance().Insert<Festival>(festival);
                            }

                            isEventFinished = festival.IsFinish==1;

                            // Levels and State are parallel '|' lists, so State entry i belongs to
                            // level id i in Levels.
                            levelEvents = festival.Levels.Split('|');
                            levelState = festival.State.Split('|');
                        }
                    }
                }

                for(int i = 0; i < mapAsset.mapInfos.Length; i++) {
                    CreateLevel(i, mapAsset.mapInfos[i], levelEvents, levelState, evetIcon, isEventFinished);
                }

                if(mapAsset.mileStones != null) {
                    for(int i = 0; i < mapAsset.mileStones.Length; i++) {
                        CreateMileStone(i, mapAsset.mileStones[i], planetData.ID);
                    }
                }               
            } else {
                Debug.LogError("关卡 Map_" + (Constants.planet_index + 1) + "配置信息为空！");
            }
        }

        /// <summary>
        /// 刷新里程碑
        /// </summary>
        public void RefreshMailStone() {
            // Constants.milestone holds the index kept by the last milestone click. Nothing
            // happens when it is past the last child or that child has no ItemStone.
            if(mileStone!=null && mileStone.childCount > Constants.milestone) {
                Transform ms = mileStone.GetChild(Constants.milestone);
                if(ms!=null && ms.GetComponent<ItemStone>() != null) {
                    ms.GetComponent<ItemStone>().PlayLock();
                }
            }
        }

        /// <summary>
        /// 准备地图，隐藏当前区域未显示的对象
        /// </summary>
        public void ReadyMap() {
            if(mapLv == null) {
                mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
            }
            Framework.Tools.Utility.clearPanel(mapLv);
            panelItem.localRotation = Quaternion.identity;

            // 地图背景处理
            canvas.transform.Find("MapScroll/bg").gameObject.SetActive(false);
            panelItem.Find("LevelMap/map").gameObject.SetActive(false);
            bgSelect.gameObject.SetActive(true);

            if(Constants.planet_index >= 5) {
                // 第五关之后读取旧资源，必须特殊处理
                bgSelect.localScale = Vector3.one;
                bgSelect.localPosition = new Vector3(0f, -400f, 0f);
                if(Constants.planet_index == 5) {
                    bgGuang.transform.localPosition = new Vector3(0f, -100f, 0f);
                } else {
                    bgGuang.transform.localPosition = new Vector3(0f, -192f, 0f);
                }
                if(Constants.planet_index == 6) {
                    canvas.transform.Find("MapScroll/bg").gameObject.SetActive(true);
                    panelItem.Find("LevelMap/map").gameObject.SetActive(true);
                    bgSelect.gameObject.SetActive(false);
                }
            } else {
                // 重置螺线效果
                panelItem.localRotation = Quaternion.identity;

                bgSelect.localScale = Vector3.one * 1.2f;
                bgSelect.localPosition = Vector3.zero;
                bgGuang.transform.localPosition = new Vector3(0f, -10f, 0f);
            }
        }

        /// <summary>
        /// 清除里程碑
        /// </summary>
        public void ClearMileStone() {
            if(null == mileStone && canvas != null) {
                mileStone = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/MileStone");
            }
            Framework.Tools.Utility.clearPanel(mileStone);
        }

        /// <summary>
        /// 清除地图
        /// </summary>
        public void ClearMap() {
            if(mapLv == null) {
                mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
            }
            Framework.Tools.Utility.clearPanel(mapLv);
            panelItem.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// 加载地图配置信息从资源文件中
        /// </summary>
        private MapInfoCollection LoadCollection(string inLevel) {
            // Returns a clone of the asset under MapData/<name> and unloads the loaded asset, or
            // returns null when no such asset exists.
            MapInfoCollection asset = Resources.Load<MapInfoCollection>("MapData/" + inLevel);
            if(null != asset) {
                MapInfoCollection nCollection = asset.Clone();
                Resources.UnloadAsset(asset);
                return nCollection;
            }
            return null;
        }

        /// <summary>
        /// 创建里程碑
        /// </summary>
        /// <param name="index"></param>
        /// <param name="inInfo"></param>
        private void CreateMileStone(int index, MapInfo inInfo, int planetId) {
            if(null == canvas) {
                CreateCanvas();
            }

            if(null == mileStone && canvas != null) {
                mileStone = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/MileStone");
            }

            GameObject obj = Instantiate(Resources.Load("Prefab/Item_stone")) as GameObject;

            if(obj != null) {
                if(mapLv != null) {
                    obj.transform.SetParent(mileStone.transform);
                }
                obj.transform.SetSiblingIndex(inInfo.SiblingIndex);
                obj.transform.localPosition = inInfo.Position;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = inInfo.Rotation;
                ItemStone ms = obj.transform.GetComponent<ItemStone>();
                ms.InitData(index, planetId, OnMileStoneClick);
            }
        }

        /// <summary>
        /// 里程碑事件
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        private void OnMileStoneClick(int index, MileStone data) {
            // Clicks during a figure move are dropped; otherwise the index is kept in
            // Constants.milestone for RefreshMailStone before the wheel opens.
            if(isFigureMoving) {
                return;
            }
            Constants.milestone = index;
            MainFrontController.Instance.OnWheelClick(data);
        }

        /// <summary>
        /// 创建一个关卡对象
        /// </summary>
        /// <param name="index"></param>
        /// <param name="inInfo"></param>
        private void CreateLevel(int index, MapInfo inInfo, string[] levelEvents, string[] levelState, string evetIcon, bool isFinished) {
            if(null == canvas) {
                CreateCanvas();
            }

            if(null == mapLv && canvas != null) {
                mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
            }

            GameObject obj = Instantiate(Resources.Load("Prefab/game_level")) as GameObject;

            if(obj != null) {
                if(mapLv != null) {
                    obj.transform.SetParent(mapLv.transform);
                }
                obj.transform.SetSiblingIndex(inInfo.SiblingIndex);
                obj.transform.localPosition = inInfo.Position;
                obj.transform.localScale = inInfo.Scale;
                obj.transform.localRotation = inInfo.Rotation;
                GameLevel gl = obj.transform.GetComponent<GameLevel>();
                bool showChristmas = false;
                if (levelEvents != null) {
                    for(int i = 0; i < levelEvents.Length; i++) {
                        if (levelEvents[i].Equals(this.levels[index].ID + string.Empty) && levelState[i].Equals("0") && !isFinished) {
                            showChristmas = true;
                            break;
                        }
                    }
                }
                gl.InitData(index, this.levels[index], showChristmas, evetIcon);
            }
        }

        /// <summary>
        /// 创建Canvans
        /// </summary>
        private void CreateCanvas() {
            // Reuses the scene object named MapCanvas, or instantiates the prefab at
            // Editor/MapCanvas when none exists.
            canvas = GameObject.Find("MapCanvas");
            if(null == canvas) {
                canvas = Instantiate(Resources.Load("Editor/MapCanvas")) as GameObject;
            }
        }

        /// <summary>
        /// 初始化设置人物位置
        /// </summary>
        private void InitFigurePos() {
            // Level numbers are 1-based, so level n sits at child n-1; a number below 1 or beyond
            // the child count falls back to the last child. With no level objects at all, the map
            // returns to the planet view instead.
            if(mapLv.childCount<1) {
                MainFrontController.Instance.OnBackToPlanetClick();
                return;
            }

            int currentLevelId = LocalDynamicData.GetInstance().GetCurrentLevelIndex();
            // This local SaleBundle is read only after a successful level, and it must exist there
            // for RateLevel and FBLevel.
            SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();

            if (null == mapLv && canvas!=null) {
                mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
            }

            Vector3 vtPosOld;  //上一关位置
            Quaternion vtRotateOld;  //上一关角度
            if (mapLv.childCount > currentLevelId && currentLevelId >= 1) {
                vtPosOld = mapLv.GetChild(currentLevelId-1).transform.localPosition;
                vtRotateOld = mapLv.GetChild(currentLevelId-1).transform.localRotation;
            } else {
                vtPosOld = mapLv.GetChild(mapLv.childCount - 1).transform.localPosition;
                vtRotateOld = mapLv.GetChild(mapLv.childCount - 1).transform.localRotation;
            }
                        
            if(StaticData.GetInstance().ContainsMileStone()) {
            }            

            bool isPopActivity = false;

            // 检测弹窗
            isPopSale = LocalDynamicData.GetInstance().IsPopSale();
            isPopRate = false;
            isPopFb = false;
            
            if(isPopSale) {
                isPopActivity = true;
            }
            // The success flag is consumed here, so a later reload neither moves the figure nor
            // asks for a rating again.
            if(Constants.is_success_level) {
                Constants.is_success_level = false; // 设置完成状态
                isPopRate = LocalDynamicData.GetInstance().IsPopRate(saleBundle.RateLevel);
                if(isPopRate) {
                    isPopActivity = true;
                }
                isPopFb = Player.Instance.Level == saleBundle.FBLevel;
                if(isPopFb) {
                    isPopActivity = true;
                }

                // 无弹窗开启关卡移动效果
                if(!isPopActivity && currentLevelId > 1) {
                    int lastLevelIndex = currentLevelId - 1;  //本关上关
                    Vector3 vtPosLast;  //上上关位置
                    Quaternion vtRotateLast;  //上上关角度
                    if (mapLv.childCount > lastLevelIndex-1 && lastLevelIndex>= 1) {
                        vtPosLast = mapLv.GetChild(lastLevelIndex - 1).transform.localPosition;
                        vtRotateLast = mapLv.GetChild(lastLevelIndex - 1).transform.localRotation;
                    } else {
                        vtPosLast = mapLv.GetChild(mapLv.childCount - 1).transform.localPosition;
                        vtRotateLast = mapLv.GetChild(mapLv.childCount - 1).transform.localRotation;
                    }
                    
                    figureIcon.localPosition = vtPosLast + vtRotateLast * move_pos;
                    figureIcon.localRotation = vtRotateLast;
                    MoveFigure(vtPosOld + vtRotateOld * move_pos, vtRotateOld, EnterNextLevel);
                } else {                    
                    figureIcon.localPosition = vtPosOld + vtRotateOld * move_pos;
                    figureIcon.localRotation = vtRotateOld;                    
                }                
            } else {
                // 设置人物位置
                figureIcon.localPosition = vtPosOld + vtRotateOld * move_pos;
                figureIcon.localRotation = vtRotateOld;
            }

            // 设置嫩地图旋转
            SetMapRotate(vtRotateOld);

            // 设置旋转地图位置
            SetMapPosition(vtPosOld);

            // 执行弹窗
            if(isPopSale) {
                // Popups run as a chain: sale, then rating, then Facebook, each started from the
                // previous one's callback; without a sale, the chain starts at JudgeRate.
                MainFrontController.Instance.CheckSale(JudgeRate);
            } else {
                JudgeRate();
            }
        }

        // 判断是否弹出评分
        private void JudgeRate() {
            // A due rating popup runs first and receives JudgeFb as its completion callback.
            if(isPopRate) {
                MainFrontController.Instance.PopRate(JudgeFb);
            } else {
                JudgeFb();
            }
        }

        // 判断是否弹出Fb
        private void JudgeFb() {
            // The Facebook reward popup is last in the chain and gets no callback.
            if(isPopFb) {
                MainFrontController.Instance.PopFbReward(null);
            }
        }

        /// <summary>
        /// 设置地图自转角度
        /// </summary>
        /// <param name="rotateNew"></param>
        private void SetMapRotate(Quaternion rotateNew) {
            // 设置地图的选装角度
            float maxDegree = 24.5f;
            if(Constants.planet_index == 6) {
                maxDegree = 28f;
            }
            Vector3 vtRe = rotateNew.eulerAngles;
            float zRotate = vtRe.z;
            if(zRotate < 180) {
                zRotate = 0 - vtRe.z;
            } else {
                zRotate = 360 - vtRe.z;
            }
            if(vtRe.z < 180 && zRotate < -maxDegree) {
                zRotate = -maxDegree;
            } else if(vtRe.z > 180 && zRotate > maxDegree) {
                zRotate = maxDegree;
            }
            panelItem.localRotation = Quaternion.Euler(new Vector3(vtRe.x, vtRe.y, zRotate));
        }

        /// <summary>
        /// 设置地图移动位置
        /// </summary>
        /// <param name="postionNew"></param>
        private void SetMapPosition(Vector3 postionNew) {
            // Only planets below 5 shift the panel. Its x becomes 300 minus the level's x, clamped
            // to ±(BASE_WIDTH - realWidth)/2 on the side matching the level's sign. If that bound
            // were 200, level x -600 gives 900, clamped to 200, and level x 800 gives -500,
            // clamped to -200.
            if(Constants.planet_index < 5) {
                // 古老的地图效果要找回来
                Vector3 vtPanel = canvas.transform.Find("MapScroll/Panel").localPosition;
                vtPanel.x = 300 - postionNew.x;

                float maxOffset = (Constants.BASE_WIDTH - realWidth) / 2f;
                if(postionNew.x < 0 && vtPanel.x > maxOffset) {
                    vtPanel.x = maxOffset;
                } else if(postionNew.x > 0 && vtPanel.x < -maxOffset) {
                    vtPanel.x = -maxOffset;
                }
                canvas.transform.Find("MapScroll/Panel").localPosition = vtPanel;
            }
        }

        /// <summary>
        /// 关卡完成，检测是否继续
        /// </summary>
        private void EnterNextLevel() {
            if(Constants.is_success_continue && !StaticData.GetInstance().ContainsMileStone()) {
                isFigureMoving = false;
                OnLevelClick(LocalDynamicData.GetInstance().CurrentLevel);
            }
        }

        #endregion

        #region 关卡事件
        /// <summary>
        /// A click on another level tweens the figure there and opens the play board when the tween
        /// ends, storing the new level at once. A click on the current level opens the board
        /// directly. levelid % 10000 picks the child: 20007 gives 7 and so child 6, or the last
        /// child when the count is 7 or less.
        /// </summary>
        public void OnLevelClick(int levelid) {
            if(isFigureMoving) {
                return;
            }
            if(LocalDynamicData.GetInstance().CurrentLevel != levelid) {
                Vector3 vtPos;  //本关位置
                Quaternion vtRotate;
                if (mapLv.childCount> levelid % 10000) {
                     vtPos = mapLv.GetChild(levelid % 10000 - 1).transform.localPosition;
                     vtRotate = mapLv.GetChild(levelid % 10000 - 1).transform.localRotation;
                } else {
                    vtPos = mapLv.GetChild(mapLv.childCount-1).transform.localPosition;
                    vtRotate = mapLv.GetChild(mapLv.childCount - 1).transform.localRotation;
                }
                
                MoveFigure(vtPos + vtRotate * move_pos, vtRotate, MainFrontController.Instance.PopPlayBoard);
                LocalDynamicData.GetInstance().CurrentLevel = levelid;
            } else {
                MainFrontController.Instance.PopPlayBoard();
            }
        }
        #endregion

        #region 移动人物
        /// <summary>
        /// 移动人物
        /// </summary>
        /// <param name="rotateNew"></param>
        private void MoveFigure(Vector3 posNew, Quaternion rotateNew, TweenCallback action) {
            // Starts a move tween and a rotation tween of equal length that ignore Time.timeScale,
            // so both run while the game is paused; only the move tween carries the completion
            // callback.
            isFigureMoving = true;
            figureIcon.DOLocalMove(posNew, MoveSpeed).SetEase(Ease.Linear).SetAutoKill(true).OnComplete(action).SetUpdate(true);
            figureIcon.DOLocalRotateQuaternion(rotateNew, MoveSpeed).SetEase(Ease.Linear).SetAutoKill(true).SetUpdate(true);
            StartCoroutine(WaitComplete());
        }

        IEnumerator WaitComplete() {
            // Clears the moving flag after the same duration as the tween, by unscaled time as
            // the tween runs.
            yield return new WaitForSecondsRealtime(MoveSpeed);
            isFigureMoving = false;
        }
        #endregion  

        /// <summary>
        /// Reapplies the current icon id, so the item icon comes back unless that id is 0.
        /// </summary>
        private void FbLogoutHandler() {
            UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
        }

        private void FbLoginSuccess(string actoken, string fbid) {
            // Only a live session shows the Facebook picture for fbid; otherwise the icon is
            // restored as on logout.
            if (FB.IsLoggedIn) {
                ImageUtil.Instance.SetHeadImage(fbid, imageFace);
            } else {
                FbLogoutHandler();
            }
        }
    }
}
