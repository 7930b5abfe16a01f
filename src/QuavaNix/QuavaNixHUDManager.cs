/*
 * Drives the floating building HUD: one singleton panel that follows the selected map object and
 * shows the button group that fits that object's kind and state. RegisterBuilding, CreateNewBuild
 * and Refresh pick a HUDState, and _ChangeState switches the panel GameObjects to match it.
 * _PosBind keeps the HUD anchored above the target through its onPosUpdate event. _processType
 * tells Update which countdown to draw (build, upgrade or savior cooldown). The button handlers
 * wired in Awake all act on _currentTarget, mostly by running placement or cost checks, calling
 * data.UpdateState or opening another panel, so they depend on a target having been registered
 * first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace QuavaNix
{
    public class QuavaNixHUDManager : MonoBehaviour
    {
        //建造预览
        public GameObject createNewObj;
        /// <summary>
        /// Buttons of the placement preview (HUDState.Create), wired to _OnCreateCancel and
        /// _OnCreateConfirm in _BindEvent.
        /// </summary>
        public QuavaNixCustomClick createCancel;
        public QuavaNixCustomClick createConfirm;

        //建造HUD
        public GameObject buildOrUpgrade;
        /// <summary>
        /// Cancel and speed-up buttons of the build/upgrade panel; the process slider and
        /// remainTime label below are rewritten every frame by Update while _processType is Build
        /// or Upgrade.
        /// </summary>
        public QuavaNixCustomClick processCancel, processSpeedUp;
        public Slider process;
        public UnityEngine.UI.Text remainTime;
        public Image littleIcon;

        //拖拽HUD
        public GameObject draging;
        /// <summary>
        /// Buttons shown while a building is being dragged (state Up); destroy and warehouse share
        /// their handlers with the no-level panel.
        /// </summary>
        public QuavaNixCustomClick dragingDestroy, dragingToWareHouse, draginConfirm;

        //点击无等级HUD
        public GameObject clickNoLevel;
        /// <summary>
        /// Menu for buildings whose config reports IsNoLevelBuild; it offers removal and moving but
        /// no upgrade.
        /// </summary>
        public QuavaNixCustomClick noLevelDestroy, noLevelToWareHouse, noLevelMove;

        //点击有等级可升级
        public GameObject clickWall;
        /// <summary>
        /// Menu for QuavaNixUsefulBuilding targets with isWallBuild set; only this menu has the
        /// wallpaper button.
        /// </summary>
        public QuavaNixCustomClick wallUpgrade, wallPrint, wallInfo, wallMove;

        //点击有等级不能升级
        public GameObject clickNoWall;
        /// <summary>
        /// Menu for levelled buildings without the wall flag, and also for every SaveBuilding in
        /// Normal or Repair state.
        /// </summary>
        public QuavaNixCustomClick noWallUpgrade, noWallInfo, noWallMove;

        //点击经验房
        public GameObject clickExpBox;
        /// <summary>
        /// Exp room menu; its handlers ignore _currentTarget, which RegisterBuilding leaves null
        /// for this object type.
        /// </summary>
        public QuavaNixCustomClick expBoxUpgrade, expBoxInfo, expBoxExpBtn;

        //点击募捐箱
        public GameObject clickDonationBox;
        /// <summary>
        /// Donation box menu; like the exp room menu, its handlers do not read _currentTarget.
        /// </summary>
        public QuavaNixCustomClick donationBoxUpgrade, donationBoxInfo, donationBoxLog, donationBoxCollect;

        /// <summary>
        /// Savior panel for a SaveBuilding in Disable state; Update fills saviorProgress,
        /// saviorCdCount and costCount from the building's serverTime.
        /// </summary>
        public GameObject savior;
        public QuavaNixCustomClick saviorSpeed;
        public Slider saviorProgress;
        public Text saviorCdCount;
        public Image savePatientIcon;
        public Text costCount;

        /// <summary>
        /// Assigned to every button by _BindAnimAndCallback.
        /// </summary>
        public AnimationClip clickAnim;
        //作用与募捐箱是一样的 但是是放在另一个位置
        public GameObject donationObj;
        /// <summary>
        /// _ChangeState shows expBoxObj and donationObj except while their own click menu is open,
        /// so the box and its menu are never visible together.
        /// </summary>
        public GameObject expBoxObj;

        /// <summary>
        /// Each value except Hide matches exactly one panel. Hide turns every panel off but leaves
        /// donationObj and expBoxObj active.
        /// </summary>
        enum HUDState
        {
            Hide,
            Create,
            BuildOrUpgrade,
            Draging,
            ClickNoLevel,
            ClickWall,
            ClickNoWall,
            ClickExpBox,
            ClickDonationBox,
            Savior,
        }

        /// <summary>
        /// Object the HUD is positioned over. It can be a clickable that is not a QuavaNixBuilding
        /// (exp room, donation box), so it can differ from _currentTarget.
        /// </summary>
        private QuavaNixClickableObj _followTarget;

        /// <summary>
        /// While true, _ChangeState skips SetOtherBuildingWallStatus. It is raised only for the
        /// short span in which a continuity placement creates or recovers the next building.
        /// </summary>
        private bool _banLineChange = false;

        /// <summary>
        /// Picks which countdown branch Update runs. None stops all per-frame updates.
        /// </summary>
        private ProcessType _processType;

        /// <summary>
        /// Building the button handlers act on. It is null after an exp room, donation box or empty
        /// selection, and many handlers dereference it without a check.
        /// </summary>
        public QuavaNixBuilding _currentTarget { get; private set; }
        /// <summary>
        /// Set only through Lock and Unlock, and only for the current target. While it is true,
        /// RegisterBuilding rejects any object other than _followTarget.
        /// </summary>
        public bool locker { get; private set; }
        /// <summary>
        /// Assigned in Awake, so it is null until this component has awakened.
        /// </summary>
        public static QuavaNixHUDManager instance { get; private set; }

        /// <summary>
        /// Selection entry point; null means deselect. It refuses to switch while locked, clears
        /// the previous target, rebinds position tracking, and then chooses a menu by object type,
        /// handing QuavaNixBuilding targets to Refresh.
        /// </summary>
        public void RegisterBuilding(QuavaNixClickableObj build)
        {
            // Registering the object already followed passes even while locked, so re-clicking the
            // locked building refreshes its menu.
            if (locker 
                && build != _followTarget)//当锁定了 并且 构建着不是同一个
            {
                //判断一下是否是大门 是的话 滚
                if (_currentTarget != null 
                    && _currentTarget is QuavaNixWallBuilding
                    && ((QuavaNixWallBuilding)_currentTarget).isChoosingDoor)
                {
                    // While a wall building is choosing its door, the camera goes back to that
                    // wall and a door-specific tip is shown instead of the generic locked tip.
                    QuavaNixObjManager.instance.FocusObj((QuavaNixObj)_currentTarget);
                    BasicWidgetFactory.GetInstance().CreateWeakTip(
                        LanguageManager.GetInstance().GetText("click_door_please"), true);
                }
                else
                {
                    BasicWidgetFactory.GetInstance().CreateWeakTip(
                        LanguageManager.GetInstance().GetText("hud_locked"), true);

                }

                return;
            }

            // Selection state is cleared before rebinding. Objects that are not QuavaNixBuilding,
            // such as the exp and donation boxes, then leave _currentTarget null.
            _currentTarget = null;
            // Cleared before _PosBind so that Update stops reading the old target's timers.
            _processType = ProcessType.None;
            _PosBind(build);
            // _currentTarget is null here, so the null comparison inside DisplayHUD always matches
            // and the HUD GameObject is re-activated.
            DisplayHUD(null);

            // Deselecting hides level flags and every panel, but the HUD GameObject itself stays
            // active.
            if (build == null)
            {
                QuavaNixDataManager.instance.HideAllBuildingLevelFlag();
                _ChangeState(HUDState.Hide);
                SaveManager.GetInstance().ActiveAllHud(string.Empty);
                return;
            }

            // Level flags are shown whenever any object is selected.
            QuavaNixDataManager.instance.DisplayAllBuildingLevelFlag();
            //特殊判断经验房
            if (build.objType == QuavaNixObjType.EXPRoom)
            {
                // The exp room and donation box are matched by objType before the QuavaNixBuilding
                // test, so _currentTarget stays null for them.
                _ChangeState(HUDState.ClickExpBox);
            }
            else if(build.objType ==QuavaNixObjType.DonationBox)
            {
                _ChangeState(HUDState.ClickDonationBox);
            }
            else if (build is QuavaNixBuilding)
            {
                // Any other clickable that is neither box type nor a QuavaNixBuilding gets no
                // _ChangeState call, so the panel activity from before is left as it was.
                _currentTarget = (QuavaNixBuilding)build;
                Refresh(_currentTarget);
            }

        }

        /// <summary>
        /// Maps the building's currentState to a panel and a process type. It does nothing unless
        /// the argument is the current target, so state changes on unselected buildings leave the
        /// HUD alone.
        /// </summary>
        public void Refresh(QuavaNixBuilding building)
        {
            if (_currentTarget == building)
            {
                // Reset first so that states without a countdown (Normal, Repair, Up) stop
                // Update's timers.
                _processType = ProcessType.None;
                switch (_currentTarget.data.currentState)
                {
                    case QuavaNixObjState.Build:
                        _ChangeState(HUDState.BuildOrUpgrade);
                        _processType = ProcessType.Build;
                        _SetLittleIcon();
                        break;
                    // Normal and Repair share a menu. The checks run in order: no-level config,
                    // then useful building by wall flag, then SaveBuilding. A building matching
                    // none of them keeps the previous panel.
                    case QuavaNixObjState.Normal:
                    case QuavaNixObjState.Repair:
                        SaveManager.GetInstance().ActiveAllHud(string.Empty);
                        if (_currentTarget.data.config.IsNoLevelBuild())
                        {
                            _ChangeState(HUDState.ClickNoLevel);
                        }
                        else if (_currentTarget is QuavaNixUsefulBuilding)
                        {
                            QuavaNixUsefulBuilding lmub = (QuavaNixUsefulBuilding)_currentTarget;
                            if (lmub.isWallBuild)
                            {
                                _ChangeState(HUDState.ClickWall);

                            }
                            else
                            {
                                _ChangeState(HUDState.ClickNoWall);
                            }
                        }
                        else if (_currentTarget is SaveBuilding)
                        {
                            _ChangeState(HUDState.ClickNoWall);
                        }
                        break;
                    // Disable only has a HUD for a SaveBuilding, where it means a patient
                    // cooldown. Other types keep their current panel with no countdown.
                    case QuavaNixObjState.Disable:
                        if (_currentTarget is SaveBuilding)
                        {
                            _processType = ProcessType.Savior;
                            _ChangeState(HUDState.Savior);
                            _SetSavePatientIcon();
                            // Unlike the other branches, the selected building's uid is passed
                            // here instead of an empty string.
                            SaveManager.GetInstance().ActiveAllHud(_currentTarget.data.uid);
                        }
                        break;
                    case QuavaNixObjState.Upgrade:
                        _ChangeState(HUDState.BuildOrUpgrade);
                        _processType = ProcessType.Upgrade;
                        _SetLittleIcon();
                        break;
                    // Up is the dragged state, so the drag-confirm panel is shown.
                    case QuavaNixObjState.Up:
                        _ChangeState(HUDState.Draging);
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the placement preview for a freshly created building. It sets the target
        /// directly, without the lock check, DisplayHUD or level flags that RegisterBuilding
        /// applies.
        /// </summary>
        public void CreateNewBuild(QuavaNixBuilding build)
        {
            _currentTarget = build;
            _processType = ProcessType.None;
            _PosBind(build);

            _ChangeState(HUDState.Create);
        }

        /// <summary>
        /// Lock and Unlock ignore any building other than the current target, so a building that
        /// lost selection cannot change the lock.
        /// </summary>
        public void Lock(QuavaNixBuilding building)
        {
            if (_currentTarget == building)
            {
                locker = true;
            }
        }

        public void Unlock(QuavaNixBuilding building)
        {
            if (_currentTarget == building)
            {
                locker = false;
            }
        }

        /// <summary>
        /// HideHUD and DisplayHUD toggle the whole HUD GameObject; while it is inactive, Unity does
        /// not call Update, so the countdowns freeze too.
        /// </summary>
        public void HideHUD(QuavaNixBuilding building)
        {
            if (_currentTarget == building)
            {
                gameObject.SetActive(false);
            }
        }

        public void DisplayHUD(QuavaNixBuilding building)
        {
            if (_currentTarget == building)
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Recomputes the active countdown every frame from the target's end time and the game
        /// clock, so it needs _currentTarget to be non-null whenever _processType is not None.
        /// </summary>
        void Update()
        {
            if (_processType == ProcessType.Build)
            {
                // Remaining seconds equal end time minus now. Example: need 600, end 1000, now 850
                // gives remain 150, progress (600-150)/600 = 0.75 and the label "00:02:30".
                int remainTimeTemp = _currentTarget.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                // A zero duration returns before dividing, so the slider and label keep their last
                // values.
                if (_currentTarget.data.GetBuildNeedTime() == 0)
                {
                    return;
                }
                process.value = (float)(_currentTarget.data.GetBuildNeedTime() - remainTimeTemp) / _currentTarget.data.GetBuildNeedTime();

                TimeSpan ts = TimeSpan.FromSeconds(remainTimeTemp);

                // Days are folded into the hour field, so 90000 seconds (1 day 1 hour) shows as
                // "25:00:00" rather than wrapping to "01:00:00".
                remainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours + ts.Days * 24, ts.Minutes, ts.Seconds);

            }
            else if (_processType == ProcessType.Upgrade)
            {
                // Same calculation as the build branch, but using the upgrade end time and
                // duration.
                int remainTimeTemp = _currentTarget.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                if (_currentTarget.data.GetUpgradeNeedTime() == 0)
                {
                    return;
                }
                process.value = (float)(_currentTarget.data.GetUpgradeNeedTime() - remainTimeTemp) / _currentTarget.data.GetUpgradeNeedTime();

                TimeSpan ts = TimeSpan.FromSeconds(remainTimeTemp);

                remainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours + ts.Days * 24, ts.Minutes, ts.Seconds);
            }
            else if (_processType == ProcessType.Savior)
            {
                // Savior is set only in Refresh's Disable branch for a SaveBuilding, so this cast
                // matches what Refresh chose.
                SaveBuilding tmpBui = (SaveBuilding)_currentTarget;
                long delay = tmpBui.mData.serverTime - GameManager.GetInstance().GetCurrentTime();

                saviorCdCount.text = Timer.GetFormatTime(delay, false);

                // The slider shows the fraction still remaining and falls toward 0 over time.
                // Example: delay 300 with a cure time of 1200 gives 0.25.
                saviorProgress.value = (float)(delay) / _currentTarget.data.GetCureNeedTime();

                // The int cast binds to delay before the division, and 1 is always added. With a
                // unit of 60: delay 125 costs 3, delay 120 costs 3, and delay 0 still costs 1.
                int cost = (int)delay / GlobalConfig.GetInstance().saviorSpeedUpCostUnit + 1;

                costCount.text = cost.ToString();


            }
        }

        /// <summary>
        /// The sprite is looked up by the config id rendered as text.
        /// </summary>
        private void _SetLittleIcon()
        {
            littleIcon.sprite = QuavaNixUtility.GetSprite("BuildingLittleIcon", _currentTarget.data.config.id.ToString());
        }

        /// <summary>
        /// Unlike its neighbours this method is public. SetNativeSize resizes the image to the new
        /// sprite, because patient icons are not forced into a fixed box.
        /// </summary>
        public void _SetSavePatientIcon()
        {
            SaveBuilding b = (SaveBuilding)_currentTarget;
            savePatientIcon.sprite = QuavaNixUtility.GetSprite("PatientIcon", b.mData.savePatientId + string.Empty);
            savePatientIcon.SetNativeSize();
        }

        /// <summary>
        /// Unsubscribes from the previous target before switching, so only one object moves the
        /// HUD. It also positions the HUD right away instead of waiting for the next move.
        /// </summary>
        private void _PosBind(QuavaNixClickableObj obj)
        {
            if (_followTarget != null)
            {
                _followTarget.onPosUpdate -= _OnTargetPosUpdate;
            }

            _followTarget = obj;

            if (obj != null)
            {
                _OnTargetPosUpdate(obj);
                _followTarget.onPosUpdate += _OnTargetPosUpdate;
            }
        }

        /// <summary>
        /// Anchors the HUD over the top row of the target's footprint: y plus objSize.y minus 1.
        /// Example: gridPos (4,7) with size 3 gives (4,9). Fixed-position objects use their grid
        /// cell; the others use minomexPos.
        /// </summary>
        private void _OnTargetPosUpdate(QuavaNixObj target)
        {
            Vector2 realPos;

            if (target.isFixPos)
            {
                realPos = (Vector2)target.gridPos + Vector2.up * (target.objSize.y - 1);
            }
            else
            {
                realPos = target.minomexPos + Vector2.up * (target.objSize.y - 1);

            }

            Vector2 ovLocalPos = QuavaNixUtility.GetObjLocalPos(realPos);//建筑物ui显示坐标

            // Caps the local y at 682, so a target near the top edge keeps the HUD at that height
            // instead of following it higher.
            if (ovLocalPos.y > 682)
            {
                ovLocalPos = new Vector2(ovLocalPos.x, 682f);
            }

            transform.localPosition = ovLocalPos;
        }

        /// <summary>
        /// Detaches the handler so the followed object does not keep calling into a destroyed HUD.
        /// </summary>
        void OnDestroy()
        {
            if (_followTarget != null)
            {
                _followTarget.onPosUpdate -= _OnTargetPosUpdate;
            }
        }

        /// <summary>
        /// Gives each button a single callback plus the shared click animation. Several panels
        /// reuse the same handlers (delete, warehouse, move, upgrade, detail). It runs from Awake,
        /// so every button reference must be assigned in the inspector.
        /// </summary>
        private void _BindEvent()
        {
            _BindAnimAndCallback(createCancel, _OnCreateCancel);
            _BindAnimAndCallback(createConfirm, _OnCreateConfirm);
            _BindAnimAndCallback(processCancel, _OnProcessCancel);
            _BindAnimAndCallback(processSpeedUp, _OnProcessSpeedUp);
            _BindAnimAndCallback(dragingDestroy, _OnDeleteBuilding);
            _BindAnimAndCallback(dragingToWareHouse, _OnToWarehouse);
            _BindAnimAndCallback(draginConfirm, _OnDragingConfirm);
            _BindAnimAndCallback(noLevelDestroy, _OnDeleteBuilding);
            _BindAnimAndCallback(noLevelToWareHouse, _OnToWarehouse);
            _BindAnimAndCallback(noLevelMove, _OnUp);
            _BindAnimAndCallback(saviorSpeed, _OnSaveSpeedUp);

            _BindAnimAndCallback(wallUpgrade, _OnUpgrade);
            _BindAnimAndCallback(wallInfo, _OnDetail);
            _BindAnimAndCallback(wallMove, _OnUp);
            _BindAnimAndCallback(wallPrint, _OnPrint);
            _BindAnimAndCallback(noWallUpgrade, _OnUpgrade);
            _BindAnimAndCallback(noWallInfo, _OnDetail);
            _BindAnimAndCallback(noWallMove, _OnUp);

            _BindAnimAndCallback(expBoxUpgrade, _OnExpUpgrade);
            _BindAnimAndCallback(expBoxInfo, _OnExpDetail);
            _BindAnimAndCallback(expBoxExpBtn, _OnExpExp);

            _BindAnimAndCallback(donationBoxUpgrade, _OnDonationBoxUpgrade);
            _BindAnimAndCallback(donationBoxInfo, _OnDonationBoxDetail);
            _BindAnimAndCallback(donationBoxLog, _OnDonationBoxLog);
            _BindAnimAndCallback(donationBoxCollect, _OnDonationBoxCollect);

        }

        /// <summary>
        /// Cancelling a preview deletes the new building outright, after the same free-space check
        /// used for moving.
        /// </summary>
        private void _OnCreateCancel()
        {
            if (!QuavaNixDataManager.instance.CheckCanUp(_currentTarget))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                                        LanguageManager.GetInstance().GetText("cant_doing_because_outless_space"), true);
                return;
            }

            // banNetOneTime is set before the Delete transition runs, so that transition sees it.
            _currentTarget.data.banNetOneTime = true;
            _currentTarget.data.UpdateState(QuavaNixObjState.Delete);
        }

        /// <summary>
        /// Validates the placement, then checks the cost. BuildBuilding is called only from the
        /// callbacks handed to IsCostInfoEnough, never directly from this method.
        /// </summary>
        private void _OnCreateConfirm()
        {
            if (!QuavaNixDataManager.instance.DeepCheckCanBuild(_currentTarget))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("cant_build_here"), true);
                return;
            }

            // A study room costs its config's first cost only when none has been built yet; every
            // further study room uses studyRoomExtraCost.
            if (_currentTarget.data.config.type == QuavaNixObjType.StudyRoom)
            {
                if (!BuildingManager.GetInstance().CheckBuildHasBuild(_currentTarget.data.config.type))
                {
                    if (!KnapsackManager.GetInstance().IsCostInfoEnough(_currentTarget.data.config.GetFirstCostRewardInfo(), true
                      , (go) =>
                      {
                          BuildBuilding();
                      }))
                    {
                        return;
                    }
                }
                else if (!KnapsackManager.GetInstance().IsCostInfoEnough(GlobalConfig.GetInstance().studyRoomExtraCost, true
                      , (go) =>
                      {
                          BuildBuilding();
                      }))
                {
                    return;
                }

            }
            else
            {
                if (!KnapsackManager.GetInstance().IsCostInfoEnough(_currentTarget.data.config.GetFirstCostRewardInfo(), true
                , (go) =>
                {
                    BuildBuilding();
                }))
                {
                    return;
                }
            }

        }
        /// <summary>
        /// Starts construction of the current target. If no builder is free, it offers to release
        /// the builder whose job finishes soonest. Continuity buildings also spawn the next copy on
        /// a free neighbouring spot.
        /// </summary>
        private void BuildBuilding()
        {
            // Free builders are the owned count minus those already in use. Builds with a zero
            // first-cost time skip this check entirely.
            if (PlayerInfo.GetInstance().GetBuilderCount() - QuavaNixDataManager.instance.currenPorcessBuilding <= 0
                && _currentTarget.data.config.GetFirstCostTime() != 0)
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                                        LanguageManager.GetInstance().GetText("builder_not_enough"), true);
                List<QuavaNixBuilding> currentPorcessBuildingList =
                    QuavaNixDataManager.instance.currentPorcessBuildingList;
                // The comparator sorts by remaining seconds in ascending order, using the build
                // end time for Build and the upgrade end time for any other state. Example:
                // remaining times 300 and 120 put the 120 job at index 0.
                currentPorcessBuildingList.Sort((QuavaNixBuilding a, QuavaNixBuilding b) =>
                {
                    var time1 = 0;
                    var time2 = 0;
                    if (a.data.currentState == QuavaNixObjState.Build)
                    {
                        time1 = a.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    else
                    {
                        time1 = a.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    if (b.data.currentState == QuavaNixObjState.Build)
                    {
                        time2 = b.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    else
                    {
                        time2 = b.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                    }
                    return time1 - time2;
                });
                ReleaseBuilderController.Create(currentPorcessBuildingList[0].data);
                return;
            }
            QuavaNixBuilding _building = _currentTarget;
            bool isCon = false;
            // Tries the 8 directions in DirectionType order 1 to 8, stepping by objSize.x, and
            // stops at the first cell that holds no building and passes CheckPosIsAble.
            if (_building.data.config.isContinuity)
            {
                // (998,998) is the "not found" marker; each pass overwrites emptyPos with a
                // candidate.
                Vector2i emptyPos = new Vector2i(998, 998);
                for (int i = 1; i <= 8; i++)
                {
                    DirectionType direction = (DirectionType)i;
                    emptyPos = QuavaNixUtility.GetDirectionVector(direction);
                    // Example: gridPos (10,10) and size 2 with a direction vector of (1,0) give
                    // the candidate (12,10).
                    emptyPos = _building.gridPos + emptyPos * (int)(_building.objSize.x);
                    if (!QuavaNixDataManager.instance.IsBuildingMapContain(emptyPos) &&
                        QuavaNixDataManager.instance.CheckPosIsAble(emptyPos))
                    {
                        break;
                    }
                    if (i == 8) emptyPos = new Vector2i(998, 998);
                }
                // The loop overwrites emptyPos on every pass, and the last pass without a break
                // puts the marker back, so this check is false only when no spot was found.
                if ((Vector2)emptyPos != new Vector2(998, 998))
                {
                    // The flag covers both the state change and the creation of the next building,
                    // so any _ChangeState call made while they run leaves other buildings' wall
                    // status untouched.
                    _banLineChange = true;
                    // The current building enters Build before the next one is created, so it is
                    // already counted as in progress.
                    _building.data.UpdateState(QuavaNixObjState.Build);
                    BuildingManager.GetInstance().CreateNewBuilding(_building.data.config.type, emptyPos);
                    _banLineChange = false;
                    isCon = true;
                }
            }
            // Covers non-continuity buildings and continuity ones with no free neighbour.
            if (!isCon)
            {
                _building.data.UpdateState(QuavaNixObjState.Build);
            }
        }

        /// <summary>
        /// Both methods broadcast the in-progress builder count on the same "nowbuilderCount"
        /// event.
        /// </summary>
        private void BuilderUseChange()
        {
            EventNotificationCenter.GetInstance().Broadcast("nowbuilderCount", QuavaNixDataManager.instance.currenPorcessBuilding);
        }
        private void RemoveBuilderUseChange()
        {
            EventNotificationCenter.GetInstance().Broadcast("nowbuilderCount", QuavaNixDataManager.instance.currenPorcessBuilding);
        }



        /// <summary>
        /// The confirm dialog shows the building name and the cancel return rate; _ProcessCancel
        /// runs only on confirm.
        /// </summary>
        private void _OnProcessCancel()
        {
            BasicWidgetFactory.GetInstance().CreateConfirmDlg(_ProcessCancel, null,
                string.Format(LanguageManager.GetInstance().GetText("cancel_create_confirm"), 
                _currentTarget.data.config.name, GlobalConfig.GetInstance().buildingProcessCancelReturnRate));
        }

        private void _OnProcessSpeedUp()
        {
            BuildSpeedUpPanelController.Create(_currentTarget.data);
        }

        /// <summary>
        /// Computes the diamond cost with the same formula Update shows in costCount.
        /// _SaviorSpeedUp runs only through the callback given to IsItemEnough.
        /// </summary>
        private void _OnSaveSpeedUp()
        {

            int a;
            SaveBuilding t = (SaveBuilding)_currentTarget;
            long delay = t.mData.serverTime - GameManager.GetInstance().GetCurrentTime();
            a = (int)delay / GlobalConfig.GetInstance().saviorSpeedUpCostUnit + 1;
            if (KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, a, false
            , (go) =>
            {
                _SaviorSpeedUp(null);
            }))
            {

            }
        }

        /// <summary>
        /// Deletion needs the free-space check and then a confirmation; _DeleteBuilding runs on
        /// confirm.
        /// </summary>
        private void _OnDeleteBuilding()
        {
            if (!QuavaNixDataManager.instance.CheckCanUp(_currentTarget))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                    LanguageManager.GetInstance().GetText("cant_doing_because_outless_space"), true);
                return;
            }
            BasicWidgetFactory.GetInstance().CreateConfirmDlg(_DeleteBuilding, null,
                string.Format(LanguageManager.GetInstance().GetText("building_delete_confirm"), 
                GlobalConfig.GetInstance().buildingProcessCancelReturnRate));
        }

        /// <summary>
        /// The free-space check is skipped while the building is being dragged. A building already
        /// marked as Warehouse is deleted from the map rather than sent through ToWarehouse.
        /// </summary>
        private void _OnToWarehouse()
        {
            if (_currentTarget.data.currentState != QuavaNixObjState.Up && !QuavaNixDataManager.instance.CheckCanUp(_currentTarget))//移动不需要检查
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                    LanguageManager.GetInstance().GetText("cant_doing_because_outless_space"), true);
                return;
            }
            if (_currentTarget.data.collect == BuildingInfo.CollectState.Warehouse)
            {
                _currentTarget.DeleteBuilding();
                return;
            }

            // When the warehouse is full, a tip is shown and the warehouse panel is opened instead
            // of changing state.
            if (BuildingManager.GetInstance().CantAddBuildingToWarehouse(_currentTarget.data))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                    LanguageManager.GetInstance().GetText("building_warehouse_size_not_enough"), true);
                BuildWarehouseController.Create(false);
                return;
            }
            _currentTarget.data.UpdateState(QuavaNixObjState.ToWarehouse);
        }

        /// <summary>
        /// Commits a drag. Buildings from the temporary warehouse and all others take separate
        /// branches, and both can chain-place the next same-type building from the warehouse on a
        /// free neighbouring cell.
        /// </summary>
        private void _OnDragingConfirm()
        {
            if (!QuavaNixDataManager.instance.DeepCheckCanBuild(_currentTarget))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("cant_build_here"), true);
                return;
            }

            // TempWarehouse buildings query the warehouse with true as the last argument; the
            // other branch passes false.
            if (_currentTarget.data.collect == BuildingInfo.CollectState.TempWarehouse)
            {
                QuavaNixBuilding _building = _currentTarget;
                bool isCon = false;
                if (_building.data.config.isContinuity)
                {
                    List<BuildingInfo> _buildingList = BuildingManager.GetInstance().
                        GetBuildingListFromWarehouse(_building.data.config.groupType, _building.data.config.type, true);
                    if (_buildingList != null)
                    {
                        Vector2i emptyPos = new Vector2i(998, 998);
                        for (int i = 1; i <= 8; i++)
                        {
                            DirectionType direction = (DirectionType)i;
                            emptyPos = QuavaNixUtility.GetDirectionVector(direction);
                            emptyPos = _building.gridPos + emptyPos * (int)(_building.objSize.x);
                            if (!QuavaNixDataManager.instance.IsBuildingMapContain(emptyPos) &&
                                QuavaNixDataManager.instance.CheckPosIsAble(emptyPos))
                            {
                                break;
                            }
                            if (i == 8) emptyPos = new Vector2i(998, 998);
                        }
                        // Chaining needs a free cell and more than one entry in the list; the last
                        // entry is the one placed.
                        if ((Vector2)emptyPos != new Vector2(998, 998) && _buildingList.Count > 1)
                        {
                            _banLineChange = true;
                            _currentTarget.data.UpdateState(QuavaNixObjState.Down);
                            BuildingManager.GetInstance().RecoverWareHouseBuilding(_buildingList[_buildingList.Count - 1], emptyPos);
                            isCon = true;
                            _banLineChange = false;
                        }

                    }
                }
                if (!isCon)
                {
                    _currentTarget.data.UpdateState(QuavaNixObjState.Down);
                }

            }
            else
            {
                //Analytics 征草建造
                EventNotificationCenter.GetInstance().Broadcast<BuildingConfig>("compelete_build", _currentTarget.data.config);

                // Only a building whose collect state is Warehouse can chain-place another copy in
                // this branch.
                QuavaNixBuilding _building = _currentTarget;
                bool islastWare = _currentTarget.data.collect == BuildingInfo.CollectState.Warehouse;
                bool isCon = false;
                if (islastWare && _building.data.config.isContinuity)
                {
                    List<BuildingInfo> _buildingList = BuildingManager.GetInstance().
                        GetBuildingListFromWarehouse(_building.data.config.groupType, _building.data.config.type, false);

                    if (_buildingList != null)
                    {
                        Vector2i emptyPos = new Vector2i(998, 998);
                        for (int i = 1; i <= 8; i++)
                        {
                            DirectionType direction = (DirectionType)i;
                            emptyPos = QuavaNixUtility.GetDirectionVector(direction);
                            emptyPos = _building.gridPos + emptyPos * (int)(_building.objSize.x);
                            if (!QuavaNixDataManager.instance.IsBuildingMapContain(emptyPos) &&
                                QuavaNixDataManager.instance.CheckPosIsAble(emptyPos))
                            {
                                break;
                            }
                            if (i == 8) emptyPos = new Vector2i(998, 998);
                        }
                        if (emptyPos != new Vector2i(998, 998) && _buildingList.Count > 1)
                        {
                            _banLineChange = true;
                            _currentTarget.data.UpdateState(QuavaNixObjState.Down);
                            BuildingManager.GetInstance().RecoverWareHouseBuilding(_buildingList[_buildingList.Count - 1], emptyPos);
                            isCon = true;
                            _banLineChange = false;
                        }
                    }
                }
                if (!isCon)
                {
                    _currentTarget.data.UpdateState(QuavaNixObjState.Down);
                }
            }
        }

        /// <summary>
        /// Moving needs free space. A study room with operators inside asks for confirmation first,
        /// and OnUp runs as that dialog's confirm callback.
        /// </summary>
        private void _OnUp()
        {
            if (!QuavaNixDataManager.instance.CheckCanUp(_currentTarget))
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                    LanguageManager.GetInstance().GetText("cant_doing_because_outless_space"), true);
                return;
            }
            if (_currentTarget.objType == QuavaNixObjType.StudyRoom)
            {
                if (((QuavaNixUsefulBuilding)_currentTarget).GetOperatorCount() > 0)
                {
                    ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText("study_room_move_tip"), OnUp, null, string.Empty, string.Empty, false);
                    return;
                }
            }

            OnUp(null);
        }

        /// <summary>
        /// Puts the building into Up; Refresh maps that state to the drag panel.
        /// </summary>
        private void OnUp(GameObject go)
        {
            _currentTarget.data.UpdateState(QuavaNixObjState.Up);
        }


        /// <summary>
        /// A building at max level gets a tip instead of the upgrade panel.
        /// </summary>
        private void _OnUpgrade()
        {
            if (BuildingManager.GetInstance().IsBuildingLevelMax(_currentTarget.data))
            {
                WeakTip.CreateTip(LanguageManager.GetInstance().GetText("cur_building_level_max"));
                return;
            }
            BuildingUpgradeController.Create(_currentTarget.data);

        }
        private void _OnPrint()
        {
            BJDebug.Log("====================我是一个粉刷匠=======================");
            WallpaperController.Create(_currentTarget.data);

        }

        private void _OnDetail()
        {
            BJDebug.Log("打开建筑的详细信息");
            BuildingMessageController.Create(_currentTarget.data);
        }

        /// <summary>
        /// All exp room handlers pass 2 as the first argument and donation box handlers pass 1; the
        /// second argument differs per button (1 info, 2 upgrade, 3 log).
        /// </summary>
        private void _OnExpUpgrade()
        {
            DonateExpInfoController.Create(2, 2);
        }

        private void _OnExpDetail()
        {
            DonateExpInfoController.Create(2, 1);
        }

        private void _OnExpExp()
        {
            ExpBoxController.Create();
        }

        private void _OnDonationBoxUpgrade()
        {
            DonateExpInfoController.Create(1, 2);
        }
        private void _OnDonationBoxDetail()
        {
            DonateExpInfoController.Create(1, 1);
        }
        private void _OnDonationBoxLog()
        {
            DonateExpInfoController.Create(1, 3);
        }
        /// <summary>
        /// The collect request is sent only when the current donation amount is positive; otherwise
        /// a tip is shown and nothing goes to the network.
        /// </summary>
        private void _OnDonationBoxCollect()
        {
            if (DonateExpManager.GetInstance().GetCurDonateExps() > 0)
            {
                SocketNetCommand netCmd = new SocketNetCommand(22600
                , NetSucceedGetMoney
                , NetFailGetMoney);

                SocketDelayManager.Instance.SendDelay(netCmd, true);
            }
            else
            {
                WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("donate_not_money"));
            }
        }

        /// <summary>
        /// Reads the amount from rewardInfo[0].num, shows it and broadcasts it as income only if
        /// positive. It then passes the whole reply to ProcessCurrency and refreshes donation data
        /// when donateCoinBoxInfo is present.
        /// </summary>
        private void NetSucceedGetMoney(JsonValue json)
        {
            JsonValue rewardInfoArr = json.Get("rewardInfo");
            WeakTip.CreateTip(TipOffset.Center, rewardInfoArr.Get(0).Get("num").GetInt().ToString());

            int rewardNum = rewardInfoArr.Get(0).Get("num").GetInt();

            BJDebug.Log("-----------------------Get money------------------------------" + rewardNum);
            if (rewardNum > 0)
            {
                EventNotificationCenter.GetInstance().Broadcast<int>("overview_income", rewardNum);
            }
            // 发送奖励通知
            KnapsackManager.GetInstance().ProcessCurrency(json, true);

            JsonValue donateItemsArr = json.Get("donateCoinBoxInfo");
            if (!(donateItemsArr.IsNull()))
            {
                DonateExpManager.GetInstance().UpdateDonateData(donateItemsArr);
            }
        }

        /// <summary>
        /// The failure tip appears only when the reply carries an "er" entry.
        /// </summary>
        private void NetFailGetMoney(JsonValue json)
        {
            if (json.Get("er") != null)
            {
                WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("donate_not_money"));
            }
        }

        /// <summary>
        /// Buttons are bound before instance is published.
        /// </summary>
        void Awake()
        {
            _BindEvent();
            instance = this;
        }

        /// <summary>
        /// Assigns onClick rather than adding to it, so each button ends up with exactly one
        /// handler.
        /// </summary>
        private void _BindAnimAndCallback(QuavaNixCustomClick btn, SystemDelegate.VoidDelegate callback)
        {
            btn.onClick = callback;
            btn.clickAnim = clickAnim;
        }

        /// <summary>
        /// Activates exactly one panel (none for Hide). The two box objects get the inverse of
        /// their own menu. Other buildings' wall status is turned on only for Create and Draging,
        /// unless _banLineChange suppresses it.
        /// </summary>
        private void _ChangeState(HUDState newState)
        {
            createNewObj.SetActive(newState == HUDState.Create);
            buildOrUpgrade.SetActive(newState == HUDState.BuildOrUpgrade);
            draging.SetActive(newState == HUDState.Draging);
            clickNoLevel.SetActive(newState == HUDState.ClickNoLevel);
            clickWall.SetActive(newState == HUDState.ClickWall);
            clickNoWall.SetActive(newState == HUDState.ClickNoWall);
            clickExpBox.SetActive(newState == HUDState.ClickExpBox);
            clickDonationBox.SetActive(newState == HUDState.ClickDonationBox);
            savior.SetActive(newState == HUDState.Savior);
            donationObj.SetActive(!(newState == HUDState.ClickDonationBox));
            expBoxObj.SetActive(!(newState == HUDState.ClickExpBox));
            if (!_banLineChange)
            {
                BuildingManager.GetInstance().SetOtherBuildingWallStatus(newState == HUDState.Create || newState == HUDState.Draging);
            }
        }

        enum ProcessType
        {
            None,
            Build,
            Upgrade,
            Savior
        }

        /// <summary>
        /// Acts only in Build or Upgrade. Five or fewer seconds left cancels nothing; with
        /// _processType None the remaining time stays 0, so the call also returns.
        /// </summary>
        private void _ProcessCancel(GameObject go)
        {
			if(_currentTarget.data.currentState == QuavaNixObjState.Build ||
			    _currentTarget.data.currentState == QuavaNixObjState.Upgrade)
			{
                int remainTimeTemp = 0;
                if (_processType == ProcessType.Build)
                {
                    remainTimeTemp = _currentTarget.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                }
                else if (_processType == ProcessType.Upgrade)
                {
                    remainTimeTemp = _currentTarget.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                }

                if (remainTimeTemp <= 5)
                    return;

				_currentTarget.data.UpdateState(QuavaNixObjState.CancelProcess);
			}
        }
        private void _DeleteBuilding(GameObject go)
        {
            _currentTarget.data.UpdateState(QuavaNixObjState.Delete);
        }

        /// <summary>
        /// Uses the same guards as _ProcessCancel, plus a null check on the target, before moving
        /// the building to SpeedUp.
        /// </summary>
        private void _SpeedUp(GameObject go)
        {

            if (_currentTarget == null)
            {
                return;
            }
            if (_currentTarget.data.currentState == QuavaNixObjState.Build ||
                _currentTarget.data.currentState == QuavaNixObjState.Upgrade)
            {

                int remainTimeTemp = 0;
                if (_processType == ProcessType.Build)
                {
                    remainTimeTemp = _currentTarget.data.GetBuildEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                }
                else if (_processType == ProcessType.Upgrade)
                {
                    remainTimeTemp = _currentTarget.data.GetUpgradeEndTime() - (int)GameManager.GetInstance().GetCurrentTime();
                }
				
				if (remainTimeTemp <= 5)
					return;

                _currentTarget.data.UpdateState(QuavaNixObjState.SpeedUp);

            }
        }

        /// <summary>
        /// Sends the speed-up only while the SaveBuilding is still Disable and more than 5 seconds
        /// remain, so a cooldown that is ending is not paid for.
        /// </summary>
        private void _SaviorSpeedUp(GameObject ob)
        {
            if (_currentTarget == null)
            {
                return;
            }
            SaveBuilding tmpSave = (SaveBuilding)_currentTarget;
            if (tmpSave.mData.currentState == QuavaNixObjState.Disable)
            {
                long delay = 0;
                delay = tmpSave.mData.serverTime - GameManager.GetInstance().GetCurrentTime();
                if (delay <= 5) return;
                SaveManager.GetInstance().SendSpeedUp(_currentTarget.data.uid);

            }
        }
    }
}
