/*
 * Models a building that can be placed on the grid map, dragged to a new cell and shown in a
 * building or finished look. When picked up, a placed building takes itself out of the map, the
 * sorted dictionary and, if it blocks, the block list. While it moves, the data manager's build
 * checks switch it between green and red placement tips, and the result of the last check is
 * stored in isCanBuild. On drop, ConfirmDrag registers the building again only when that flag is
 * true, and isDown records whether it is currently registered. Server-driven methods lock, unlock
 * or refresh the HUD and swap between the building and normal visuals.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using VirtualHospitalManagerSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    /// <summary>
    /// 主要建筑类
    /// </summary>
    public class QuavaNixBuilding : QuavaNixClickableObj
    {
        /// <summary>
        /// 拖拽确认可放置提示
        /// </summary>
        public Image dragCheckTip;
        /// <summary>
        /// 拖拽选中时下方的绿圈
        /// </summary>
        public Image dragPointTip;
        /// <summary>
        /// 拖拽确认不可放置提示
        /// </summary>
        public Image dragCheckRedTip;
        /// <summary>
        /// 拖拽选中时下方的红圈
        /// </summary>
        public Image dragPointRedTip;
        /// <summary>
        /// object building
        /// </summary>
        public GameObject buildingObj;
        /// <summary>
        /// object normal
        /// </summary>
        public GameObject normalObj;
        /// <summary>
        /// Level label obj
        /// </summary>
        public GameObject levelFlag;
        /// <summary>
        /// max  level obj
        /// </summary>
        public GameObject maxFlag;
        /// <summary>
        /// Level label
        /// </summary>
        public Text levelLabel;
        /// <summary>
        /// level txt display
        /// </summary>
        public Text levelTxt;
        /// <summary>
        /// level flag bg
        /// </summary>
        public Image levelBg;

        /// <summary>
        /// building should block route
        /// </summary>
        [HideInInspector]
        [SerializeField]
        bool _isBlock;
        /// <summary>
        /// When dataLocker is set, writes are silently ignored. Adding to and removing from the
        /// block list both check the current value, so it is expected to keep the same value from
        /// drop to pickup.
        /// </summary>
        public virtual bool isBlock
        {
            get
            {
                return _isBlock;
            }
            set
            {
                if (!dataLocker)
                {
                    _isBlock = value;
                }
            }
        }
        /// <summary>
        /// Is it down completed?
        /// </summary>
        protected bool isDown = false;

        /// <summary>
        /// up 和 build 都可以更改sortingOrder来达到在大地图比小地图更高的效果
        /// </summary>
        public Canvas needChangeCanvas;
        /// <summary>
        /// top order
        /// </summary>
        const int topOrder = 51;
        /// <summary>
        /// bottom order
        /// </summary>
        const int bottomOrder = 2;
        /// <summary>
        /// Holds the grid cell of the last placement check, so OnDraggingFunc repeats the check
        /// only when the building has moved to a new cell, not on every drag event.
        /// </summary>
        Vector2 _lastGridPos;

        /// <summary>
        /// Starts true and is changed only through _SetDragTipPanelState; ConfirmDrag reads it to
        /// decide whether a drop is committed.
        /// </summary>
        bool _isCanBuild =true;


        public override bool isAutoBindParent { get { return false; } }

        /// <summary>
        /// Returns false; block-list registration is done explicitly instead, in ConfirmDrag,
        /// StartDrag, DeleteBuilding and OnObjDestroy, each checking isBlock.
        /// </summary>
        public override bool isAutoBlock { get { return false; } }

        /// <summary>
        /// Outside code can read this flag but not set it, so its only writer is the tip-state
        /// helper below.
        /// </summary>
        public bool isCanBuild
        {
            get
            {
                return _isCanBuild;
            }
            private set
            {
                _isCanBuild = value;
            }
        }
        /// <summary>
        /// Building insume status and data
        /// </summary>
        public BuildingInfo data { get; set; }


        /// <summary>
        /// init self info
        /// </summary>
        /// <param name="json">one json string</param>
        /// <returns></returns>
        public virtual BuildingInfo InitMyInfo(JsonValue json = null)
        {
            // With no json, the info is built from this building; otherwise it is parsed from the
            // json. The result is returned but not assigned to data, so the caller has to store
            // it.
            if (json == null)
            {
                BuildingInfo resBuilding = new BuildingInfo(this);
                return resBuilding;
            }
            else
            {
                BuildingInfo resBuilding = new BuildingInfo(json);
                return resBuilding;
            }

        }

        #region State Action
        /// <summary>
        /// 当等级条件满足时调用
        /// 显示等级提示牌
        /// </summary>
        public virtual void PlayLevelFlag()
        {
            if (data == null || data.config.levelConfig == null) return;
            levelFlag.SetActive(true);
            // The label object is hidden even though its text is still set below.
            levelLabel.gameObject.SetActive(false);
            // Levels 6 and up get the flag6-10 background and the max marker; lower levels get
            // flag1-5 without it. For example, level 5 shows flag1-5 and level 6 shows flag6-10
            // with maxFlag.
            if (data.level > 5)
            {
                maxFlag.SetActive(true);
                levelBg.sprite = QuavaNixUtility.GetSprite("UI", "flag6-10");
            }
            else
            {
                maxFlag.SetActive(false);
                levelBg.sprite = QuavaNixUtility.GetSprite("UI", "flag1-5");
            }
            levelLabel.text = LanguageManager.GetInstance().GetText("level");
            levelTxt.text = data.level.ToString();
        }

        /// <summary>
        /// 当升级完成时调用
        /// 隐藏等级提示牌
        /// </summary>
        public virtual void HideLevelFlag()
        {
            if (data == null || data.config.levelConfig == null) return;
            levelFlag.SetActive(false);
        }
        /// <summary>
        /// one building created
        /// </summary>
        public virtual void CreateFunc()
        {
            // A new building is registered with the HUD, locked and raised, then checked with the
            // deep check to colour its tips. It is not yet in the map; isDown stays false until
            // ConfirmDrag succeeds.
            QuavaNixHUDManager.instance.CreateNewBuild(this);
            QuavaNixHUDManager.instance.Lock(this);
            QuavaNixObjManager.instance.TopOrNot(this, true);
            if (QuavaNixDataManager.instance.DeepCheckCanBuild(this))
            {
                _SetDragTipPanelState(true);
            }
            else
            {
                _SetDragTipPanelState(false);
            }
            this.isCanDrag = true;
        }

        /// <summary>
        /// Delete the building.
        /// 删除建筑触发
        /// </summary>
        public virtual void DeleteBuilding()
        {
            QuavaNixHUDManager.instance.Unlock(this);
            QuavaNixHUDManager.instance.RegisterBuilding(null);

            // Only a placed building is in the map, the sorted dictionary and the block list, so
            // an unplaced one, just created or mid-drag, skips these removals.
            if (isDown)
            {
                QuavaNixDataManager.instance.RemoveFromSortedDic(this);
                QuavaNixDataManager.instance.RemoveFromMap(this);
                if (isBlock)
                {
                    depthParent.RemoveFromBlockList(this);
                }
            }
            // Clearing depthParent before destruction makes OnObjDestroy skip its own block-list
            // removal, so a blocking building is not removed twice.
            depthParent = null;
            DestroyThisObj(true);
        }
        /// <summary>
        /// Strat to build one building
        /// 开始建造的实际动画
        /// </summary>
        public virtual void StartBuildBuilding()
        {
            //Play sound for build a building，it some time during in the initialize，it is noot necessary to play the sound.
            if (QuavaNixObjManager.isInitOver)
                Audio2DManager.instance.PlaySound("build_building");
            // Same HUD steps as UpgradeBuilding, followed by showing buildingObj and hiding
            // normalObj.
            QuavaNixHUDManager.instance.Unlock(this);
            QuavaNixHUDManager.instance.Refresh(this);
            SetBuildingBuildState(true);
            // Only for one distribution channel: if the player may still be prompted and this
            // building's objType equals the configured id, a praise panel opens with this
            // building's data.
            if (PlatformMetaData.Instance.buildConfig.channelName == "taptap")
            {
                if (PlayerInfo.GetInstance().GetCanOpenTapPraise())
                {
                    if (GlobalConfig.GetInstance().tapPraiseBuildingId == (int)objType)
                    {
                        TapPraisePanelController.Create(data);
                    }
                }
            }
        }

        /// <summary>
        /// 升级实际开始ok
        /// </summary>
        public virtual void UpgradeBuilding()
        {
            QuavaNixHUDManager.instance.Unlock(this);
            QuavaNixHUDManager.instance.Refresh(this);
            SetBuildingBuildState(true);
        }

        /// <summary>
        /// 改变自己的sortingOrder
        /// </summary>
        public virtual void UpBuilding()
        {
            // The canvas is raised to order 51, above the map, and the HUD is locked. StartDrag
            // then takes the building off the map.
            if (needChangeCanvas != null)
            {
                needChangeCanvas.sortingOrder = topOrder;
            }
            QuavaNixHUDManager.instance.Lock(this);
            QuavaNixHUDManager.instance.Refresh(this);
            StartDrag();
        }

        /// <summary>
        /// 改变自己的sortingOrder
        /// </summary>
        public virtual void DownBuilding(bool ignoreCanBuild = false)
        {
            if (needChangeCanvas != null)
            {
                // Back to order 2 before confirming. ignoreCanBuild is passed through so callers
                // can force the drop without the deep check.
                needChangeCanvas.sortingOrder = bottomOrder;
            }
            ConfirmDrag(ignoreCanBuild);
        }
        /// <summary>
        /// completion occur
        /// 当完成时的动画
        /// </summary>
        public virtual void PlayCompleteCloud()
        {
            if(needChangeCanvas != null)
            {
                // The canvas is hidden while the completion cloud plays and shown again in the
                // cloud's onComplete callback.
                needChangeCanvas.enabled = false;
            }
            BuildCompleteCloud.Create(this).onComplete = delegate
            {
                if (needChangeCanvas != null)
                {
                    needChangeCanvas.enabled = true;
                }
            };
        }
        /// <summary>
        /// it is really start on building
        /// 开始建造，清空HUD，取消选中状态等，
        /// 这个方法是外部服务器更改后调用
        /// </summary>
        public virtual void ToServerState(BaseOperationCache.OnOperationComplete onServerStartOver = null)
        {
            // Releases the HUD lock, clears the HUD's selected building, shows the normal visuals,
            // and only then runs the callback, so the callback sees the finished state.
            QuavaNixHUDManager.instance.Unlock(this);
            QuavaNixHUDManager.instance.RegisterBuilding(null);
            SetBuildingBuildState(false);
            if (onServerStartOver != null)
            {
                onServerStartOver();
            }

        }
        /// <summary>
        /// it is really stop current state
        /// 这个方法是外部服务器更改后调用
        /// </summary>
        public virtual void StopServerState(BaseOperationCache.OnOperationComplete onServerStopOver = null)
        {
            // The base version only runs the callback; derived buildings can override it to add
            // their own stop logic.
            if (onServerStopOver != null)
            {
                onServerStopOver();
            }
        }
        /// <summary>
        /// 服务器准备删除时的逻辑
        /// </summary>
        public virtual void DeleteServerState() { }
        /// <summary>
        /// 外部指令，锁定某建筑并隐藏其HUD
        /// </summary>
        public virtual void LockTheBuilding()
        {
            // Used together with UnlockTheBuilding, which calls Unlock and shows the HUD again.
            QuavaNixHUDManager.instance.Lock(this);
            QuavaNixHUDManager.instance.HideHUD(this);
        }
        /// <summary>
        /// 外部指令，显示某建筑的HUD并刷新状态
        /// </summary>
        public virtual void UnlockTheBuilding()
        {
            // This calls Unlock, releasing the lock from LockTheBuilding, and then shows and refreshes the HUD.
            QuavaNixHUDManager.instance.Unlock(this);
            QuavaNixHUDManager.instance.DisplayHUD(this);
            QuavaNixHUDManager.instance.Refresh(this);
        }
        #endregion

        protected override void UpdateOperate()
        {
            // Data is advanced each update only when data exists and the player is not visiting a
            // friend, so visited buildings do not run their own state logic.
            if (data != null && !FriendManager.instance.IsVisiting())
            {
                data.Update();
            }
        }

        #region Drag event register
        /// <summary>
        /// 开始拖拽，将会删除该坐标，待最终放下时再进行一次placemap
        /// 将自己从深度键删除，开始
        /// </summary>
        public override void StartDrag()
        {
            // If the building was placed, it leaves the map, the sorted dictionary and the block
            // list before it moves; depthParent is then cleared so that a destroy during the drag
            // skips the block-list removal.
            if (isDown)
            {
                QuavaNixDataManager.instance.RemoveFromSortedDic(this);
                QuavaNixDataManager.instance.RemoveFromMap(this);
                if (isBlock)
                {
                    depthParent.RemoveFromBlockList(this);
                }
            }
            depthParent = null;
            QuavaNixObjManager.instance.TopOrNot(this, true);
            // The cheaper simple check sets the initial tip colour; the deep check runs only on
            // drag end and on confirm.
            if (QuavaNixDataManager.instance.SimpleCheckCanBuild(this))
            {
                _SetDragTipPanelState(true);
            }
            else
            {
                _SetDragTipPanelState(false);
            }
            // The starting cell is recorded so the first drag event compares against it.
            _lastGridPos = gridPos;
            base.StartDrag();
            // Set after base.StartDrag, so from here on the building counts as unplaced and later
            // DeleteBuilding or StartDrag calls skip the map removals.
            isDown = false;
        }

        /// <summary>
        /// 拖拽确认
        /// </summary>
        public override void ConfirmDrag(bool ignoreCanBuild = false)
        {
            // With ignoreCanBuild, the check is skipped and isCanBuild is forced true, so the drop
            // always commits.
            if (!ignoreCanBuild)
            {
                if (QuavaNixDataManager.instance.DeepCheckCanBuild(this))
                {
                    _SetDragTipPanelState(true);
                }
                else
                {
                    _SetDragTipPanelState(false);
                }
            }
            else
            {
                _SetDragTipPanelState(true);
            }
            // When the check failed, nothing is registered: isDown stays false and the red tips
            // stay visible, so a later drop can try again.
            if (isCanBuild)
            {
                // depthParent must be set before AddToBlockList, and it is later used by
                // StartDrag, DeleteBuilding and OnObjDestroy to remove the building again.
                depthParent = QuavaNixObjManager.instance;
                QuavaNixDataManager.instance.AddToMap(this);
                QuavaNixDataManager.instance.AddToSortedDic(this);
                if (isBlock)
                {
                    depthParent.AddToBlockList(this);
                    // Placing a blocking building changes the walkable cells, so the hospital
                    // system is told to restart movement for this building.
                    HospitalManagerSystem.instance.MoveAIRestart(this);
                }
                // After a successful drop, all four tip images are hidden, whatever their colour.
                if (dragCheckTip != null) dragCheckTip.gameObject.SetActive(false);
                if (dragPointTip != null) dragPointTip.gameObject.SetActive(false);
                if (dragCheckRedTip != null) dragCheckRedTip.gameObject.SetActive(false);
                if (dragPointRedTip != null) dragPointRedTip.gameObject.SetActive(false);
                base.ConfirmDrag();
                // Set last, once every registration is done, so later removals match exactly what
                // was added.
                isDown = true;
            }
        }
        /// <summary>
        /// 在销毁前，取消确认
        /// </summary>
        protected override void OnObjDestroy()
        {
            // Removal happens only while depthParent is still set; DeleteBuilding and StartDrag
            // clear it after doing their own removal.
            base.OnObjDestroy();
            if (isBlock && depthParent != null)
            {
                depthParent.RemoveFromBlockList(this);
            }
        }
        #endregion

        #region event func
        /// <summary>
        /// 外部的默认点击事件
        /// </summary>
        /// <param name="obj">Action this object</param>
        public override void OnEventClick(GameObject obj)
        {
            // While visiting, a click only opens the message panel, and only for buildings with a
            // level config; there is no animation and no HUD selection.
            if (FriendManager.instance.IsVisiting())
            {
                if (data.config.levelConfig != null)
                {
                    BuildingMessageController.Create(data);
                }
            }
            else
            {
                // In the Build, Upgrade and Up states, DragProtect can absorb the click, for
                // example one that ends a drag, before any animation or selection.
                if (data.currentState == QuavaNixObjState.Build || data.currentState == QuavaNixObjState.Upgrade || data.currentState == QuavaNixObjState.Up)
                {
                    if (DragProtect())
                    {
                        return;
                    }
                }
                ClickAnim();
                QuavaNixHUDManager.instance.RegisterBuilding(this);
            }
        }
        #endregion
        protected override void OnBeginDragFunc(PointerEventData eventData)
        {
        }

        protected override void OnDraggingFunc(PointerEventData eventData)
        {
            // Checks again only when the cell changes; gridPos is assumed to be updated by the
            // base drag handling.
            if(_lastGridPos != gridPos)
            {
                _lastGridPos = gridPos;
                if (QuavaNixDataManager.instance.SimpleCheckCanBuild(this))
                {
                    _SetDragTipPanelState(true);
                }
                else
                {
                    _SetDragTipPanelState(false);
                }
            }
        }

        protected override void OnEndDragFunc(PointerEventData eventData)
        {
            // On release, the deep check decides the final tip colour and isCanBuild. ConfirmDrag
            // repeats it unless told to ignore it.
            if (QuavaNixDataManager.instance.DeepCheckCanBuild(this))
            {
                _SetDragTipPanelState(true);
            }
            else
            {
                _SetDragTipPanelState(false);
            }
        }
        /// <summary>
        /// 点击动画
        /// </summary>
        public override void ClickAnim()
        {
            // clickProtect blocks overlapping tweens and sounds until the current scale tween
            // finishes.
            if (clickProtect)
            {
                return;
            }
            // Buildings in the Build or Upgrade state play the build sound; every other state
            // plays the click sound.
            if (data.currentState == QuavaNixObjState.Build || data.currentState == QuavaNixObjState.Upgrade)
            {
                Audio2DManager.instance.PlaySound("build_building");
            }
            else
            {
                Audio2DManager.instance.PlaySound("click_build");
            }
            clickProtect = true;
            // Scales to 1.2 over 0.15 s and ping-pongs back once, then clears clickProtect in the
            // completion callback.
            LeanTween.scale(gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.15f).setLoopPingPong(1).setOnComplete(() =>
            {
                clickProtect = false;
            });
        }

        /// <summary>
        /// 获取当前checkmap下坐标
        /// </summary>
        /// <returns></returns>
        public HashSet<Vector2i> GetCheckPosCoveredSet()
        {
            // Returns every cell of the footprint from gridPos upward. For example, gridPos (3,4)
            // with objSize (2,2) gives (3,4), (4,4), (3,5) and (4,5); a zero size gives an empty
            // set.
            var tmpRes = new HashSet<Vector2i>();
            for (int i = 0; i < objSize.x; i++)
            {
                for (int j = 0; j < objSize.y; j++)
                {
                    tmpRes.Add(gridPos + new Vector2i(i, j));
                }
            }
            return tmpRes;
        }

        #region help func
        /// <summary>
        /// The single writer of isCanBuild. True shows the green check and point and hides the red
        /// pair, false does the opposite, and unassigned images are skipped.
        /// </summary>
        void _SetDragTipPanelState(bool isCanDown)
        {
            isCanBuild = isCanDown;
            if (dragCheckTip != null)
                dragCheckTip.gameObject.SetActive(isCanDown);
            if (dragPointTip != null)
                dragPointTip.gameObject.SetActive(isCanDown);
            if (dragCheckRedTip != null)
                dragCheckRedTip.gameObject.SetActive(!isCanDown);
            if (dragPointRedTip != null)
                dragPointRedTip.gameObject.SetActive(!isCanDown);
        }

        /// <summary>
        /// True shows buildingObj and hides normalObj, false does the reverse. Wall buildings also
        /// get their shadow refreshed with the same flag.
        /// </summary>
        protected void SetBuildingBuildState(bool isBuild)
        {
            if (buildingObj != null)
                buildingObj.SetActive(isBuild);
            if (normalObj != null)
                normalObj.SetActive(!isBuild);
            if (this is QuavaNixWallBuilding)
            {
                ((QuavaNixWallBuilding)this).RefreshShadow(isBuild);
            }
        }
        #endregion
    }
}
