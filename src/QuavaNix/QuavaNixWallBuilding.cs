/*
 * Models a walled building with four candidate doors, a local grid of occupied cells, and
 * decorations drawn inside it. PlayerChooseDoorAnim hides doors whose fronts are impassable and
 * makes the rest pulse and clickable. A player click or the timed auto-click in UpdateOperate
 * reaches OnClickDoor, which fixes the entrance, exit, door-front cells and animator, runs any
 * pending operation and registers the door front with the data manager. blockList and
 * _customBlockSet together decide which local cells are free, for both IsCanThrough and
 * GetRandomAvailablePosition. The nested Door class holds each door's images, tweens and click
 * binding, and calls back into its parent.
 */
namespace QuavaNix
{
    using UnityEngine;
    using System.Collections.Generic;
    using BehaviorTree;

    public class QuavaNixWallBuilding : QuavaNixUsefulBuilding, ObjParentInterface, DoorParent, GridPosExchanger
    {
		/// <summary>
		/// One-shot operation that OnClickDoor runs once a door is chosen and then sets back to
		/// null, so each assignment fires at most once.
		/// </summary>
		public BaseOperationCache chooseDoorOperationFunc
		{
			get;
			set;
		}
        private Anim2DBaseController _doorAnimator;
        /// <summary>
        /// Entrance and exit of the chosen door in this building's local grid, copied from the Door
        /// in OnClickDoor; both stay at (0,0) until a door is chosen.
        /// </summary>
        private Vector2 _entrance;
        private Vector2 _exit;
        /// <summary>
        /// Six local cells in front of the chosen door, built in OnClickDoor with the same pattern
        /// that IsDoorBlock checks.
        /// </summary>
        private List<Vector2> _doorFrontGrid;

        /// <summary>
        /// Optional; both wallpaper methods skip it when it is null.
        /// </summary>
        public UnityEngine.UI.Image underPanel;
        public RectTransform underPart;
        public RectTransform innerPart;
        public RectTransform topPart;

        private AutoOperateObj _autoOperateObj;
        /// <summary>
        /// Seconds spent in the door-choosing state. PlayerChooseDoorAnim resets it and
        /// UpdateOperate advances it to drive the auto-click countdown.
        /// </summary>
        private float _downTimeCount;

        /// <summary>
        /// Serialized per-direction door positions read through GetDoorPos; the initializer gives
        /// every direction (-100,-100).
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private Vector2[] _doorPos = new Vector2[]
        {
            new Vector2(-100, -100),
            new Vector2(-100, -100),
            new Vector2(-100, -100),
            new Vector2(-100, -100)
        };

        /// <summary>
        /// Index of the chosen door, set in OnClickDoor; it stays 0 before any choice.
        /// </summary>
        public int doorDirection { get; private set; }

		/// <summary>
		/// Wall pieces that fill a door opening, indexed [direction, piece]. OnBehaviorAwake builds
		/// it from the side arrays: direction 0 from the up array, 1 from down, 2 from left and 3
		/// from right.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private UnityEngine.UI.Image[,] _doorWallImage = new UnityEngine.UI.Image[4, 3];

		[HideInInspector]
		[SerializeField]
		private UnityEngine.UI.Image[] _upDoorWallImage = new UnityEngine.UI.Image[3];

		[HideInInspector]
		[SerializeField]
		private UnityEngine.UI.Image[] _downDoorWallImage = new UnityEngine.UI.Image[3];

		[HideInInspector]
		[SerializeField]
		private UnityEngine.UI.Image[] _leftDoorWallImage = new UnityEngine.UI.Image[3];

		[HideInInspector]
		[SerializeField]
		private UnityEngine.UI.Image[] _rightDoorWallImage = new UnityEngine.UI.Image[3];

		/// <summary>
		/// The four doors, indexed by direction. Code here also indexes _doorWallImage by each
		/// Door's own direction field, so the two are expected to match.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private Door[] _door = new Door[4];

		[HideInInspector]
		[SerializeField]
		private List<UnityEngine.UI.Image> _allWallImage = new List<UnityEngine.UI.Image>();

		/// <summary>
		/// Creatures currently passing through the chosen door. Duplicates are allowed, and the
		/// door may close only when this list is empty.
		/// </summary>
		private List<QuavaNixCreature> _doorPassanger = new List<QuavaNixCreature>();
        protected List<QuavaNixObj> innerList = new List<QuavaNixObj>();
		/// <summary>
		/// Maps local cells to the object covering them; a null value means the cell was freed and
		/// IsCanThrough counts it as passable.
		/// </summary>
		protected Dictionary<Vector2i, QuavaNixObj> blockList = new Dictionary<Vector2i, QuavaNixObj>();
		/// <summary>
		/// Lazily built cache of free local cells for GetRandomAvailablePosition.
		/// </summary>
		protected List<Vector2i> availableAreaList = new List<Vector2i>();

        public List<Vector2> customBlockList = new List<Vector2>();

        /// <summary>
        /// Unity does not serialize HashSet, so this set is rebuilt from customBlockList on awake.
        /// </summary>
        [HideInInspector][SerializeField]
        private HashSet<Vector2i> _customBlockSet = new HashSet<Vector2i>();

        public const int doorLength = 3;

        public const string WALL_PATH = "Wall/";

        /// <summary>
        /// Order in which the auto-click tries directions: right, down, up, left, using the awake
        /// mapping.
        /// </summary>
        private int[] _dirArray = {3, 1, 0, 2};

        #region 装饰动画
        private bool _isNeedUpdateDepth = false;
        #endregion


        #region 玩家选门相关
        private bool _isChoosingDoor;

        /// <summary>
        /// Set to the chosen door's animator in OnClickDoor.
        /// </summary>
        public Anim2DBaseController doorAnimator
        {
            get
            {
                return _doorAnimator;
            }
            private set
            {
                _doorAnimator = value;
            }
        }

        public List<Vector2> doorFrontGrid
        {
            get
            {
                return _doorFrontGrid;
            }

            private set
            {
                _doorFrontGrid = value;
            }
        }

        public Vector2 entrance
        {
            get
            {
                return _entrance;
            }

            private set
            {
                _entrance = value;
            }
        }
        public Vector2 exit
        {
            get
            {
                return _exit;
            }

            private set
            {
                _exit = value;
            }
        }

        public bool isNeedUpdateDepth
        {
            get
            {
                return _isNeedUpdateDepth;
            }
            set
            {
                _isNeedUpdateDepth = value;
            }
        }

        public bool isChoosingDoor
        {
            get
            {
                return _isChoosingDoor;
            }
        }
        public Transform depthTrans
        {
            get
            {
                return innerPart;
            }
        }

        public override bool isWallBuild
        {
            get
            {
                return true;
            }
        }

        public override bool isBlock
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only indexes 0 to 3 are valid; any other index returns Vector2.zero rather than
        /// throwing.
        /// </summary>
        public Vector2 GetDoorPos(int index)
        {
            if (index < 0 || index > 3)
            {
                return Vector2.zero;
            }
            else
            {
                return _doorPos[index];
            }
        }

        private float doorAlpha = 1;
        /// <summary>
        /// Hidden mode drops opacity to 0.5, otherwise it is full. The value is kept in doorAlpha
        /// so that doors shown or pulsed later by Door.DisplayTheDoor and PlayAlpha use the same
        /// alpha.
        /// </summary>
        public void SetDoorAndWallStatus(bool isHide)
        {
            doorAlpha = isHide ? 0.5f : 1.0f;
            foreach (var item in _allWallImage)
            {
                item.color = new Color(1f, 1f, 1f, doorAlpha);
            }
            for (int i = 0; i < 4; ++i)
            {
                SetDoorImageHideStatus(i, isHide);
            }
        }

        private void SetDoorImageHideStatus(int direction, bool isHide)
        {
            // Each image's color is reset to white with the shared alpha, which drops any tint,
            // unlike DisplayTheDoor, which keeps RGB. The animator gets the same alpha so frames
            // it draws later match.
            var item = _door[direction].doorImage;
            _door[direction].animator.displayAlpha = doorAlpha;
            for (int i = 0; i < item.Count; ++i)
            {
                item[i].color = new Color(1f, 1f, 1f, doorAlpha);
            }
        }

		protected override void OnBehaviorAwake()
		{
			base.OnBehaviorAwake();
			// Unity does not serialize multidimensional arrays, so the [direction, piece] table is
			// rebuilt from the four serialized side arrays each time the building wakes.
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (i == 0)
					{
						_doorWallImage[i, j] = _upDoorWallImage[j];
					}
					else if (i == 1)
					{
						_doorWallImage[i, j] = _downDoorWallImage[j];
					}
					else if (i == 2)
					{
						_doorWallImage[i, j] = _leftDoorWallImage[j];
					}
					else if (i == 3)
					{
						_doorWallImage[i, j] = _rightDoorWallImage[j];
					}
				}
			}
            // Must run before any IsCanThrough or GetRandomAvailablePosition call, because both
            // read the rebuilt set.
            InitCustomBlock();
		}

        private void InitCustomBlock()
        {
            _customBlockSet.Clear();
            for (int i = 0; i < customBlockList.Count; i++)
            {
                _customBlockSet.Add((Vector2i)customBlockList[i]);
            }
        }

        public void SetWallpaperOfId(int wallpaperId)
        {
            // Nothing changes unless the manager reports the id both in its config and as
            // existing. SetFriendWallpaperOfId does the same swap without these checks.
            if (BuildingManager.GetInstance().isExistWallpaperIdFromConfig(wallpaperId) && BuildingManager.GetInstance().isExistWallpaperOfId(wallpaperId))
            {
                foreach (var item in _allWallImage)
                {
					// The first seven characters of the current sprite name form the base. Id 1
					// loads the base itself and any other id appends "_" plus (id - 1), so id 3
					// appends "_2". A name shorter than seven characters makes Substring throw.
					var name = item.sprite.name.Substring(0, 7);
					if (wallpaperId != 1)
					{
						item.sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name + "_" + (wallpaperId - 1));
					}
					else
					{
						item.sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name);
					}
                }
                for (int i = 0; i < _door.Length; i++)
                {
                    // Each door's animator is read as a Multi2DAnimController, and every child
                    // animation has its frame list switched for the wallpaper id and its own index
                    // j.
                    var multiController = _door[i].animator as Multi2DAnimController;
                    for (int j = 0; j < multiController.animList.Count; j++)
                    {
                        multiController.animList[j].GetComponent<Anim2DController>().ChangeFrameList(wallpaperId, j);
                    }
                }
                if (underPanel != null)
                {
                    // The panel base is the first 11 characters, widened to 12 unless the
                    // character at index 10 parses as 8; int.Parse throws if that character is not
                    // a digit. The same "_" plus (id - 1) suffix rule then applies.
                    var name = underPanel.sprite.name.Substring(0, 11);
                    int type = int.Parse(underPanel.sprite.name.Substring(10, 1));
                    if (type != 8)
                    {
                        name = underPanel.sprite.name.Substring(0, 12);
                    }
                    if (wallpaperId != 1)
                    {
                        name = name + "_" + (wallpaperId - 1);
                    }
                    underPanel.sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name);
                }
            }
        }

        /// <summary>
        /// Same sprite swap as SetWallpaperOfId, but with no config or existence check, so every
        /// wall image, door frame list and the under panel are switched unconditionally.
        /// </summary>
        public void SetFriendWallpaperOfId(int wallpaperId)
        {
            foreach (var item in _allWallImage)
            {
                var name = item.sprite.name.Substring(0, 7);
                if (wallpaperId != 1)
                {
                    item.sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name + "_" + (wallpaperId - 1));
                }
                else
                {
                    item.sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name);
                }
            }
            for (int i = 0; i < _door.Length; i++)
            {
                var multiController = _door[i].animator as Multi2DAnimController;
                for (int j = 0; j < multiController.animList.Count; j++)
                {
                    multiController.animList[j].GetComponent<Anim2DController>().ChangeFrameList(wallpaperId, j);
                }
            }
            if (underPanel != null)
            {
                var name = underPanel.sprite.name.Substring(0, 11);
                int type = int.Parse(underPanel.sprite.name.Substring(10, 1));
                if (type != 8)
                {
                    name = underPanel.sprite.name.Substring(0, 12);
                }
                if (wallpaperId != 1)
                {
                    name = name + "_" + (wallpaperId - 1);
                }
                underPanel.sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name);
            }
        }

        public override void OnEventClick(GameObject obj)
        {
            // While a door is being chosen, the building's own click handling is skipped, leaving
            // clicks to the doors.
            if (_isChoosingDoor)
            {
                return;
            }
            base.OnEventClick(obj);
        }

        /// <summary>
        /// Picks a random local cell that is neither in blockList nor custom-blocked.
        /// </summary>
        public Vector2i GetRandomAvailablePosition(Vector2i pos)
        {
			//寻找可用坐标点
			if (availableAreaList.Count == 0)
			{
				// The cache is filled only when empty, scanning columns then rows, so it reflects
				// blockList as of that fill. For example, objSize 2x2 with (0,0) blocked yields
				// (0,1),(1,0),(1,1). A key whose value is null still counts as blocked here,
				// unlike IsCanThrough. If every cell is blocked, the list stays empty and the
				// final index lookup throws.
				for (int i = 0; i < objSize.x; i++)
				{
					for (int j = 0; j < objSize.y; j++)
					{
						Vector2i t = new Vector2i(i, j);
                        if (!blockList.ContainsKey(t) && !_customBlockSet.Contains(t))
						{
							availableAreaList.Add(t);
						}
					}
				}
			}
			//随机选取一个可用坐标
			return availableAreaList[Random.Range(0, availableAreaList.Count)];
        }

        /// <summary>
        /// Returns the live array, so callers see and can change the same Door objects.
        /// </summary>
        public Door[] GetDoors()
        {
            return _door;
        }

        /// <summary>
        /// Enters door-choosing mode: full opacity, flag set, countdown reset. All opening fillers
        /// are hidden first and then shown again only for blocked doors, so only blocked sides show
        /// wall pieces where a door would be.
        /// </summary>
        public void PlayerChooseDoorAnim()
        {
            SetDoorAndWallStatus(false);
            _isChoosingDoor = true;
            _downTimeCount = 0;
            for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					_doorWallImage[i, j].gameObject.SetActive(false);
				}
			}

            for (int i = 0; i < _door.Length; ++i)
            {
                var item = _door[i];
				// Blocked doors are deactivated and never get a click binding. Only open doors
				// pulse and listen, and the auto-click relies on this when it checks activeSelf.
				if (IsDoorBlock(item))
				{
					item.HideTheDoor();
					for (int j = 0; j < 3; j++)
					{
						_doorWallImage[item.direction, j].gameObject.SetActive(true);
					}
				}
				else
				{
					item.DisplayTheDoor();
					item.PlayAlpha();
					item.BindEvent();
				}
            }
        }

        /// <summary>
        /// Checks six cells in front of a door: the entrance, its two neighbours along the wall,
        /// and the same three one step further outward. Each cell is converted from this building's
        /// grid to the manager's grid, and a single impassable cell marks the door blocked. A
        /// direction outside 0 to 3 leaves the list empty and returns false.
        /// </summary>
        public bool IsDoorBlock(Door d)
        {
            List<Vector2i> checkList = new List<Vector2i>();
            Vector2i pos = (Vector2i)d.entrance;
            switch (d.direction)
            {
                case 0:
                    checkList.Add(pos);
                    checkList.Add(pos + Vector2i.left);
                    checkList.Add(pos + Vector2i.right);
                    checkList.Add(pos + Vector2i.up);
                    checkList.Add(pos + Vector2i.left + Vector2i.up);
                    checkList.Add(pos + Vector2i.right + Vector2i.up);
                    break;
                case 1:
                    checkList.Add(pos);
                    checkList.Add(pos + Vector2i.left);
                    checkList.Add(pos + Vector2i.right);
                    checkList.Add(pos + Vector2i.down);
                    checkList.Add(pos + Vector2i.left + Vector2i.down);
                    checkList.Add(pos + Vector2i.right + Vector2i.down);
                    break;
                case 2:
                    checkList.Add(pos);
                    checkList.Add(pos + Vector2i.up);
                    checkList.Add(pos + Vector2i.down);
                    checkList.Add(pos + Vector2i.left);
                    checkList.Add(pos + Vector2i.up + Vector2i.left);
                    checkList.Add(pos + Vector2i.down + Vector2i.left);
                    break;
                case 3:
                    checkList.Add(pos);
                    checkList.Add(pos + Vector2i.up);
                    checkList.Add(pos + Vector2i.down);
                    checkList.Add(pos + Vector2i.right);
                    checkList.Add(pos + Vector2i.up + Vector2i.right);
                    checkList.Add(pos + Vector2i.down + Vector2i.right);
                    break;
            }
            for (int i = 0; i < checkList.Count; ++i)
            {
                if (!QuavaNixObjManager.instance.IsCanThrough(QuavaNixUtility.ExchangeAGridPosToBGridPos(this, QuavaNixObjManager.instance, checkList[i])))
                {
                    return true;
                }
            }
            return false;
        }


        protected override Vector2i GetWaitPoint(bool isClerk)
        {
            // The wait point is the chosen door's entrance in the manager's grid, which is local
            // (0,0) until OnClickDoor has run.
            return QuavaNixUtility.ExchangeAGridPosToBGridPos(this, QuavaNixObjManager.instance, (Vector2i)entrance);
        }

        /// <summary>
        /// Always returns true. The same creature can be added twice, and then needs two removals
        /// before IsCanCloseDoor returns true.
        /// </summary>
        public bool AddAPassanger(QuavaNixCreature passanger)
        {
            _doorPassanger.Add(passanger);
            return true;
        }

        public void RemoveAPassanger(QuavaNixCreature passanger)
        {
            // Removes one occurrence; a creature not in the list only produces a log message.
            if(!_doorPassanger.Remove(passanger))
            {
                Debug.Log("并没有这个人物在通过门，请检查逻辑");
            }
        }

        public bool IsCanCloseDoor()
        {
            return _doorPassanger.Count == 0;
        }

        public bool IsCanThrough(Vector2i pos)
        {
            // A cell is passable when it holds no object (no key, or a null left by
            // RemoveFromBlockList), lies within 0 to objSize-1 on both axes, and is not
            // custom-blocked.
            return (!blockList.ContainsKey(pos) || blockList[pos] == null) && !_PosOutRange(pos) && !_customBlockSet.Contains(pos);
        }

		/// <summary>
		/// Marks every cell of the object's footprint starting at its gridPos; for example, gridPos
		/// (2,1) with size 2x1 marks (2,1) and (3,1). A later object covering the same cell
		/// replaces the earlier one.
		/// </summary>
		public void AddToBlockList(QuavaNixObj obj)
		{
			for (int i = 0; i < obj.objSize.x; ++i)
			{
				for (int j = 0; j < obj.objSize.y; ++j)
				{
					Vector2i pos = (obj.gridPos + new Vector2i(i, j));
					blockList[pos] = obj;
				}
			}
		}

		/// <summary>
		/// Sets the footprint cells to null instead of removing the keys, which IsCanThrough reads
		/// as free.
		/// </summary>
		public void RemoveFromBlockList(QuavaNixObj obj)
		{
			for (int i = 0; i < obj.objSize.x; i++)
			{
				for (int j = 0; j < obj.objSize.y; j++)
				{
					Vector2i pos = (obj.gridPos + new Vector2i(i, j));
					blockList[pos] = null;
				}
			}
		}

        /// <summary>
        /// Ends door choosing. Every door is unbound and its pulse cancelled. The chosen door is
        /// shown again, which also resets its alpha after the cancelled tween, while the others are
        /// hidden and their wall pieces shown.
        /// </summary>
        public void OnClickDoor(int direction)
        {
            for (int i = 0; i < _door.Length; ++i)
            {
                var item = _door[i];
                item.RemoveEvent();
                item.StopAlpha();
                if (item.direction != direction)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        _doorWallImage[item.direction, j].gameObject.SetActive(true);
                    }
                    item.HideTheDoor();
                }
                else
                {
                    item.DisplayTheDoor();
                }
            }

            // Door-front cells follow IsDoorBlock's six-cell pattern but stay in local
            // coordinates; for example, direction 0 with entrance (4,7) gives
            // (4,7),(3,7),(5,7),(4,8),(3,8),(5,8).
            var newDoorFrontGrid = new List<Vector2>();
            _entrance = _door[direction].entrance;
            _exit = _door[direction].exit;
            switch (direction)
			{
				case 0:
                    newDoorFrontGrid.Add(_entrance);
                    newDoorFrontGrid.Add(_entrance + Vector2.left);
                    newDoorFrontGrid.Add(_entrance + Vector2.right);
                    newDoorFrontGrid.Add(_entrance + Vector2.up);
                    newDoorFrontGrid.Add(_entrance + Vector2.left + Vector2.up);
                    newDoorFrontGrid.Add(_entrance + Vector2.right + Vector2.up);
                    doorFrontGrid = newDoorFrontGrid;
                    break;
			case 1:
                    newDoorFrontGrid.Add(_entrance);
                    newDoorFrontGrid.Add(_entrance + Vector2.left);
                    newDoorFrontGrid.Add(_entrance + Vector2.right);
                    newDoorFrontGrid.Add(_entrance + Vector2.down);
                    newDoorFrontGrid.Add(_entrance + Vector2.left + Vector2.down);
                    newDoorFrontGrid.Add(_entrance + Vector2.right + Vector2.down);
                    doorFrontGrid = newDoorFrontGrid;
                    break;
			case 2:
                    newDoorFrontGrid.Add(_entrance);
                    newDoorFrontGrid.Add(_entrance + Vector2.up);
                    newDoorFrontGrid.Add(_entrance + Vector2.down);
                    newDoorFrontGrid.Add(_entrance + Vector2.left);
                    newDoorFrontGrid.Add(_entrance + Vector2.up + Vector2.left);
                    newDoorFrontGrid.Add(_entrance + Vector2.down + Vector2.left);
                    doorFrontGrid = newDoorFrontGrid;
                    break;
			case 3:
                    newDoorFrontGrid.Add(_entrance);
                    newDoorFrontGrid.Add(_entrance + Vector2.up);
                    newDoorFrontGrid.Add(_entrance + Vector2.down);
                    newDoorFrontGrid.Add(_entrance + Vector2.right);
                    newDoorFrontGrid.Add(_entrance + Vector2.up + Vector2.right);
                    newDoorFrontGrid.Add(_entrance + Vector2.down + Vector2.right);
                    doorFrontGrid = newDoorFrontGrid;
                    break;
            }
            _doorAnimator = _door[direction].animator;
            doorDirection = direction;

			// The pending operation runs before the door front is added to the map, and it is
			// cleared so a later choice does not run it again.
			if (chooseDoorOperationFunc != null)
			{
				chooseDoorOperationFunc.Run();
				chooseDoorOperationFunc = null;
			}
			
			QuavaNixDataManager.instance.AddDoorFrontToMap(this);
            _isChoosingDoor = false;
            // Removes the countdown indicator if the auto-click timer had created one.
            if (_autoOperateObj != null)
            {
                _autoOperateObj.Done();
                _autoOperateObj = null;
            }
        }

        #endregion

        #region 装饰动画相关

        /// <summary>
        /// Reparents the object under innerPart and flags a re-sort. UpdateOperate performs the
        /// re-sort once on its next tick, however many objects were added.
        /// </summary>
        public void AddToDepthList(QuavaNixObj obj)
        {
            innerList.Add(obj);
            QuavaNixUtility.SetParent(obj.gameObject, innerPart.gameObject);
            isNeedUpdateDepth = true;
        }

        /// <summary>
        /// Only drops the object from the sort list; its parent and sibling position stay as they
        /// are.
        /// </summary>
        public void RemoveFromDepthList(QuavaNixObj obj)
        {
            innerList.Remove(obj);
        }

        #endregion

        #region 影子
        public UnityEngine.GameObject shadowObj;

        public override void UpBuilding()
        {
            // The shadow is hidden while the building is picked up.
            base.UpBuilding();
            if(shadowObj != null)
            {
                shadowObj.SetActive(false);
            }
        }

        public override void DownBuilding(bool ignoreCanBuild = false)
        {
            // The shadow appears only when door 3's entrance, converted to the manager's grid, is
            // passable. It is created once, sized by objSize.y, then reused, and placed at the
            // building's position plus a size-specific local offset.
            base.DownBuilding(ignoreCanBuild);
            if (QuavaNixObjManager.instance.IsCanThrough(QuavaNixUtility.ExchangeAGridPosToBGridPos(this, QuavaNixObjManager.instance, (Vector2i)_door[3].entrance)))
            {
                var size = (int)objSize.y;
                if (shadowObj == null)
                {
                    shadowObj = QuavaNixUtility.CreateShadow(size);
                }
                else
                {
                    shadowObj.SetActive(true);
                }
                // Unity's object check also covers CreateShadow returning nothing.
                if (shadowObj)
                {
                    shadowObj.transform.position = transform.position;
                    shadowObj.transform.localPosition += GetShadowOffset(size);
                }
            }
            else if (shadowObj != null)
            {
                shadowObj.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing before a shadow exists. Otherwise it hides the shadow while building, or
        /// else repeats DownBuilding's door 3 test.
        /// </summary>
        public void RefreshShadow(bool isBuild)
        {
            if (shadowObj)
            {
                if (isBuild)
                {
                    shadowObj.SetActive(false);
                }
                else
                {
                    if (QuavaNixObjManager.instance.IsCanThrough(QuavaNixUtility.ExchangeAGridPosToBGridPos(this, QuavaNixObjManager.instance, (Vector2i)_door[3].entrance)))
                    {
                        shadowObj.SetActive(true);
                    }
                    else
                    {
                        shadowObj.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only sizes 8, 10 and 12 have offsets; any other size leaves the shadow at the building's
        /// position.
        /// </summary>
        private Vector3 GetShadowOffset(int size)
        {
            switch (size)
            {
                case 8:
                    return new Vector3(190, -22);
                case 10:
                    return new Vector3(234, -30);
                case 12:
                    return new Vector3(287, -38);
                default:
                    return Vector3.zero;
            }
        }
        #endregion

        protected override void UpdateOperate()
        {
            // Re-sorts inner depth at most once per tick when flagged, then runs the door
            // auto-click countdown.
            base.UpdateOperate();

            if(isNeedUpdateDepth)
            {
                _RefreshMyInnerDepth();
                isNeedUpdateDepth = false;
            }

            //引导中自动点击
            if (!GuideManager.GetInstance().IsGuiding() || (GuideManager.GetInstance().IsGuiding() && GuideManager.GetInstance().IsClickDoor))
            {
                // Reached when no guide is active, or when the active guide has IsClickDoor set.
                if(isChoosingDoor)
                {
                    // After autoOperateDisplayTime seconds an indicator appears, and at
                    // autoOperateTime the first open door is clicked. In between, the indicator
                    // shows autoOperateTime minus the whole seconds elapsed, plus a fill falling
                    // from 1 to 0. For example, display 5, total 10 and 7.3 elapsed give "3" and 1
                    // - 2.3/5 = 0.54.
                    _downTimeCount += Time.deltaTime;
                    if (_downTimeCount >= GlobalConfig.GetInstance().autoOperateDisplayTime)
                    {
                        if (_autoOperateObj == null)
                        {
                            _autoOperateObj = AutoOperateObj.Create(this, GetCenterOffset());
                        }
                        if (_downTimeCount >= GlobalConfig.GetInstance().autoOperateTime)
                        {
                            _AutoClickDoor();
                        }
                        else
                        {
                            _autoOperateObj.Refresh((GlobalConfig.GetInstance().autoOperateTime - (int)_downTimeCount).ToString(), 1 - (_downTimeCount - GlobalConfig.GetInstance().autoOperateDisplayTime) / (GlobalConfig.GetInstance().autoOperateTime - GlobalConfig.GetInstance().autoOperateDisplayTime));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clicks the first active door in _dirArray order by raising a click on its listener. If
        /// no door is active, nothing happens, and it tries again next tick because the timer keeps
        /// running.
        /// </summary>
        private void _AutoClickDoor()
        {
            for (int i = 0; i < _dirArray.Length; i++)
            {
                if (_door[_dirArray[i]].transform.gameObject.activeSelf)
                {
                    _door[_dirArray[i]].ClickEvent();
                    return;
                }
            }
        }

        /// <summary>
        /// Sibling index follows QuavaNixObj's sort order, which sets draw order inside innerPart.
        /// </summary>
        void _RefreshMyInnerDepth()
        {
            innerList.Sort();
            for (int i = 0; i < innerList.Count; i++)
            {
                innerList[i].rectTransform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Valid local cells run from 0 to objSize-1 on each axis; with objSize (4,3), (3,2) is
        /// inside and (4,0) is outside.
        /// </summary>
        bool _PosOutRange(Vector2i pos)
        {
            if (pos.x < 0 || pos.y < 0)
            {
                return true;
            }
            else if (pos.x >= objSize.x || pos.y >= objSize.y)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnBehaviorDestroy()
        {
            // Destroys the shadow created in DownBuilding along with the building.
            base.OnBehaviorDestroy();
            if (shadowObj)
            {
                DestroyImmediate(shadowObj);
            }
        }

		/// <summary>
		/// One per direction; ties a door object's images, animator and click listener to its
		/// parent building.
		/// </summary>
		[System.Serializable]
		public class Door
		{
			public Anim2DBaseController animator;
			public int direction;
			public Transform transform;
			public Vector2 entrance;
			public Vector2 exit;
			public List<UnityEngine.UI.Image> doorImage = new List<UnityEngine.UI.Image>();
			[SerializeField] QuavaNixEventListener _eventListener;
			[SerializeField] QuavaNixWallBuilding _parentCtrl;
			List<int> _ltList = new List<int>();
			/// <summary>
			/// Images come from the object's children: a child with an Image adds it, a child
			/// without one adds its own children's Images, and a child named "GameObject" is
			/// skipped. Entrance and exit are offsets from the door object's gridPos; for example,
			/// direction 2 at (5,3) gives entrance (4,4) and exit (5,4).
			/// </summary>
			public Door(GameObject obj, int i, QuavaNixWallBuilding build)
			{
				transform = obj.transform;

				foreach (Transform item in transform)
				{
					if (item == transform || item.name == "GameObject")
					{
						continue;
					}
					else
					{
						if (item.GetComponent<UnityEngine.UI.Image>() == null)
						{
							foreach (Transform t in item)
							{
								if (item == t)
								{
									continue;
								}
								else
								{
									doorImage.Add(t.GetComponent<UnityEngine.UI.Image>());
								}
							}
						}
						else
						{
							doorImage.Add(item.GetComponent<UnityEngine.UI.Image>());
						}
					}
					
				}
				direction = i;
				animator = obj.GetComponent<Anim2DBaseController>();
				_eventListener = obj.GetComponent<QuavaNixEventListener>();
				_parentCtrl = build;
				Vector2i pos = obj.GetComponent<QuavaNixObj>().gridPos;
				switch (direction)
				{
					case 0:
						entrance = (Vector2)(pos + new Vector2i(1, 1));
						exit = (Vector2)(pos + new Vector2i(1, 0));
						break;
					case 1:
						entrance = (Vector2)(pos + new Vector2i(1, -1));
						exit = (Vector2)(pos + new Vector2i(1, 0));
						break;
					case 2:
						entrance = (Vector2)(pos + new Vector2i(-1, 1));
						exit = (Vector2)(pos + new Vector2i(0, 1));
						break;
					case 3:
						entrance = (Vector2)(pos + new Vector2i(1, 1));
						exit = (Vector2)(pos + new Vector2i(0, 1));
						break;
				}
			}

			/// <summary>
			/// BindEvent and RemoveEvent add and remove the same handler. Removing one never added,
			/// as OnClickDoor does for blocked doors, leaves the listener's delegate unchanged.
			/// </summary>
			public void BindEvent()
			{
				_eventListener.onClick += _OnClick;
			}

			public void RemoveEvent()
			{
				_eventListener.onClick -= _OnClick;
			}

			public void HideTheDoor()
			{
				transform.gameObject.SetActive(false);
			}

			/// <summary>
			/// Reactivates the door and sets each image's alpha to the parent's doorAlpha while
			/// keeping its RGB, undoing any fade left by a cancelled tween.
			/// </summary>
			public void DisplayTheDoor()
			{
				transform.gameObject.SetActive(true);
				for (int i = 0; i < doorImage.Count; ++i)
				{
					doorImage[i].color = new Color(doorImage[i].color.r, doorImage[i].color.g, doorImage[i].color.b, _parentCtrl.doorAlpha);
				}
				
			}

			/// <summary>
			/// Makes each image clickable and starts a LeanTween that fades its alpha to 0 over 1
			/// second and back, ping-ponging with -1 (endless) loops; the tween ids are kept for
			/// StopAlpha.
			/// </summary>
			public void PlayAlpha()
			{
				_ltList = new List<int>();
				for (int i = 0; i < doorImage.Count; ++i)
				{
					doorImage[i].raycastTarget = true;
					doorImage[i].color = new Color(doorImage[i].color.r, doorImage[i].color.g, doorImage[i].color.b, _parentCtrl.doorAlpha);
					var id = LeanTween.alpha(doorImage[i].rectTransform, 0, 1).setLoopPingPong(-1).id;
					_ltList.Add(id);
				}
				
			}

			/// <summary>
			/// Turns off raycasting and cancels the stored tweens without restoring alpha, which is
			/// why OnClickDoor then calls DisplayTheDoor on the chosen door.
			/// </summary>
			public void StopAlpha()
			{
				for (int i = 0; i < doorImage.Count; ++i)
				{
					doorImage[i].raycastTarget = false;
				}
				if (_ltList != null)
				{
					for (int i = 0; i < _ltList.Count; ++i)
					{
						LeanTween.cancel(_ltList[i]);
					}
				}
			}

			public void ClickEvent()
			{
				// Used by the auto-click; raises the listener's pointer click with null event
				// data.
				_eventListener.OnPointerClick(null);
			}

			private void _OnClick(GameObject noUse)
			{
				// Forwards the click to the parent with this door's direction.
				_parentCtrl.OnClickDoor(direction);
			}
		}
    }
}
