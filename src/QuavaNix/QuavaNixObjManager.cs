/*
 * Drives the main map view. Input events pan the camera parent by dragging, scale it by a
 * two-finger pinch and hand off to an inertial slide on release. Update then moves the camera from
 * one source per frame, in priority focus, then follow, then slide, and every position passes
 * through _FilteCameraPos, whose limits ChangeCameraSize rebuilds on each scale change. Start
 * branches between a visited friend's map and the player's own, loading skin, buildings and
 * clerks, and FixedUpdate spawns patients on a timer on the own map. The class also swaps
 * scene-skin sprites, parents objects and sets their draw order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using SystemDelegate;

namespace QuavaNix
{
	/// <summary>
	/// Map管理器，地图数据、对象管理器
	/// </summary>
	public class QuavaNixObjManager : MonoBehaviour, EventInterface,ObjParentInterface, GridPosExchanger
	{
		public RectTransform cameraParent;
		public Camera mapCamera;
		public Camera uiCamera;
		public UnityEngine.UI.GridLayoutGroup bgGrid;
		public GameObject lineObj;
        public List<Image> bgList;
        public List<Image> wallList;


        public RectTransform underParent;
		public RectTransform shadowParent;
		public RectTransform objParent;
		public RectTransform objTopParent;
		public GameObject cheatLabel;
		public QuavaNixObj assistObj;
        public QuavaNixObj assistObj_Helicopter;
        public List<Simple3DEffect> simple3DList;
        public GameObject uiParent;
        /// <summary>
        /// The cached instance is looked up again from Canvas/QuavaNix whenever it is null or
        /// destroyed, and stays null if that object or component is absent; OnDestroy clears it.
        /// </summary>
        static QuavaNixObjManager _instance = null;
        public static QuavaNixObjManager instance{
            get{
                if(_instance == null || _instance.gameObject == null)
                {
                    GameObject quavaNixObj = GameObject.Find("Canvas/QuavaNix");
                    if(quavaNixObj != null)
                    {
                        _instance = quavaNixObj.GetComponent<QuavaNixObjManager> ();
                    }

                }
                    return _instance;
            }
        }



		private bool _isNeedUpdateDepth = false;
		public bool isNeedUpdateDepth{get{return _isNeedUpdateDepth;} set{_isNeedUpdateDepth = value;}}
		private float _timeCount = 0f; 	// 逻辑时间累加计数
		private bool _isTimeFull = false; // 时间累计是否满

		public Vector3 localScale{get{return this.transform.localScale;}}
		public Transform depthTrans{get{return objParent;}}

		private Vector2 _dragStartPos;  // 开始拖动摄像机的位置
		private Vector2 _dragStartCameraPos; // 开始拖动摄影机的位置
		private Vector3 _slideResistance; // 摄像机滑动阻力
		private Vector3 _slideSpeed; // 滑摄像机滑动速度矢量大小

		public float slideResistance = 3500f;
		private bool _sliding = false;  // 是否在滑动
		public float speedCclt = 0.1f; 	// 计算滑动起始速度的时间参照值
		private Vector3 _lastCameraPos;  // 缓存摄像机上一帧的位置，用于判断滑冬是否结束

		/// <summary>
		/// Holds screen positions from the recent part of a one-finger drag. Once _timeCount
		/// reaches speedCclt, each new entry pushes out the oldest, so the head is about speedCclt
		/// seconds old when the drag ends.
		/// </summary>
		private Queue<Vector3> _dragQueue = new Queue<Vector3> ();
		public Vector2 defaultCameraPos = Vector2.zero;

		bool _isChangingScale = false; // 是否在调整大小
		private float _lastScaleDistance = 0;
		public  float maxScale = 5f;
		public  float minScale = 0.4f;
		public  float scaleChangeRate = 0.008f;
		public  float depthRefreshTime = 1f;
		private Vector4 _cameraClamp;
		private float _refreshCount = 0;


		// 当前正在操作的物体
		public QuavaNixClickableObj currentOperatorObj = null;
		/// <summary>
		/// Equal to _diabledPos means there is no focus target, so a focus request for exactly that
		/// point would be ignored.
		/// </summary>
		private Vector2 _cameraFocusTarget = new Vector2(-998f,-998f);
		private Vector2 _diabledPos = new Vector2(-998f,-998f);

		public bool isFirstLogin_ = false;
		private bool dragLocker = false;
		private QuavaNixObj _cameraFollowTarget = null;

		private Vector2 _followLastCameraPos;

        /// <summary>
        /// 随机病人计时器
        /// </summary>
        private float _patientTimeCounter;

        /// <summary>
        /// 是不是第一次进入APP 
        /// </summary>
        private static bool isFirstEnter = true;

		private VoidDelegate _changeSkinCompleteDel;
		private bool isHideWallMode;
		private ClosedSign closedSignObj;
		private Animation newMapCameraAnim;
		private GameObject newMapGuideGarbage;

        /// <summary>
        /// 做出基于时间的随机病人行为
        /// </summary>
        void DoRandomPatientOperation()
        {
            // While patients are off, spawning is banned or the cap is reached, the timer does not
            // advance; it keeps its value and resumes later.
            if (OverviewManager.GetInstance().GetPatientLv() != PatientLevel.patient_control_0
                    && !PatientManager.banPatientSpawn
                    && !PatientManager.GetInstance().CheckPatientMax())
            {
                // Called from FixedUpdate, so Time.deltaTime here is the fixed step.
                _patientTimeCounter += Time.deltaTime;
                // The base spacing is divided by the level over 100: a 10 s base at level 200
                // gives 5 s, and a rune with effectValue 2 halves that to 2.5 s.
                float interval = PlayerInfo.GetInstance().GetCurrentPatientSpaceTime() / (float)((int)OverviewManager.GetInstance().GetPatientLv() / 100f);
                if (RuneManager.instance.HasRune(GoodsEffectType.PatientComingIn))
                {
                    interval *= 1f / RuneManager.instance.GetRune(GoodsEffectType.PatientComingIn).config.effectValue;
                }

                if (_patientTimeCounter >= interval)
                {
                    _patientTimeCounter = 0;
                    PatientManager.GetInstance().CreatePatientRandom();
                }
            }
        }




		public static bool isInitOver {
			get;
			private set;
		}
        /// <summary>
        /// Creating the data manager in Awake means QuavaNixDataManager.instance exists before any
        /// Start in the scene runs.
        /// </summary>
        public void Awake ()
        {
            QuavaNixDataManager.Create ();
        }

        // Use this for initialization
        public void Start ()
		{
			GameManager.GetInstance ().stopQuavaNixUpdate = false;
			// This stays false until the whole Start sequence below has finished.
			isInitOver = false;
            // The clamp must be built before the first SetCameraPos, since filtering reads
            // _cameraClamp.
            _ResetCameraClamp ();
			SetCameraPos (defaultCameraPos);

			if (PlatformMetaData.Instance.isDebugMode) {
				cheatLabel.SetActive (true);
			} else {
				cheatLabel.SetActive (false);
			}

			//启动心跳包
			NetHeartBeatManager.Instance.KeepHeartBeat ();

			scaleChangeRate = GlobalConfig.GetInstance ().mapScaleChangeRate;

			// 如果是访问状态
			if (FriendManager.instance.IsVisiting ()) {

				// A visit loads the friend's skin, buildings and clerks; the other branch loads
				// the player's own data and temp warehouse and restores patients.
				InitNetSceneSkinOfId(FriendManager.instance.curUseSceneSkinId);
				FriendManager.instance.InitNetBuidling ();
				FriendManager.instance.InitNetClerk ();
                //显示所有建筑等级标记（看访问自己）
                //如果一定要在此处初始化需要把QuavaNixDataManager.Create();移到Awake，
                //并提前（Awake之前）生产BuildingManager，否则会有空指针引用的bug产生
                QuavaNixDataManager.instance.DisplayAllBuildingLevelFlag ();
			} else {

                //外面第一次调用的时候需要设为9999f 方便探索后 位置刷新后立刻生成病人
                _patientTimeCounter = 9999f;
                PatientManager.banPatientSpawn = false;
				InitNetSceneSkinOfId(ShopCenterManager.GetInstance ().GetCurrentUseSceneSkinId ());
                BuildingManager.GetInstance ().InitNetBuilding ();
                BuildingManager.GetInstance ().InitTempWarehouse ();
                ClerkManager.GetInstance ().InitNetInfo ();
				BuildingManager.GetInstance ().RefreshCanBuildSet ();
				FriendManager.instance.RestoreAllPatient ();
			}

            if(LoadCloudController.Instance != null)
            {
                LoadCloudController.Instance.PlayReverse();
            }

            // 如果是第一次启动游戏
            if (isFirstEnter) {
				// isFirstEnter is static, so this block runs once per app session even if the
				// scene is loaded again.
				isFirstEnter = false;

                // True when the stored last login day is earlier than the current day. The day is
                // recorded and saved below, so later launches that same day read false.
                isFirstLogin_ = SessionManager.GetInstance().GetLastLoginDay() < GameManager.GetInstance().GetDay();
                BuildingFuncTipController.instance.Init(isFirstLogin_);


                TipManager.GetInstance().isTipStool = isFirstLogin_;


                if (isFirstLogin_) {
                    // Inside this branch isFirstLogin_ is true, so this always stores false.
                    SessionManager.GetInstance ().SetShowpatientBuyFirst(!isFirstLogin_);

                    SessionManager.GetInstance().SetLastLoginDay(GameManager.GetInstance().GetDay());
                    SessionManager.GetInstance().Save();

				}
            }

           
            // The closed sign is shown when the patient level's integer value is 0.
            if ((int)OverviewManager.GetInstance().GetPatientLv() == 0)
            {
				RefreshClosedSign (true);
			}

			isInitOver = true;
			// Each effect is muted or not to match the saved sound setting.
			for (int i = 0; i < simple3DList.Count; i++) {
				simple3DList [i].mute = !SessionManager.GetInstance ().GetIsSoundOn ();
			}
		}

		/// <summary>
		/// Rebuilds the limits for the new screen size, then re-clamps the current position into
		/// them.
		/// </summary>
		void WindowsSizeChanged(int width, int height){
			this._ResetCameraClamp ();
			this._ResetCameraPos ();
		}

		//初始化生命skinID场景皮肤
		public void InitNetSceneSkinOfId(int skinId){

			BJDebug.Log ("==============================初始化场景皮肤===================="+"ID============"+skinId);

			//如果是默认的场景皮肤，无需初始化
			if (skinId == 1) {
				return;
			}
			// Each sprite is reloaded by its base name before any '@' plus the converted skin id,
			// so a name like "03@2" becomes "03@" plus the new id rather than stacking suffixes.
			// The base name "09" is loaded without a suffix, and null entries are skipped.
			for (int i = 0; i < bgList.Count; i++) {
				if (bgList [i] != null) {
					//拆分精灵名称
					string[] str = bgList [i].sprite.name.Split ('@');
					if (str [0] != null) {
						string imageName = str [0];

						if (skinId != 1 && !imageName.Equals ("09")) {
							imageName = imageName + "@" + ShopCenterManager.GetInstance ().TransformSceneSkinServerToClient (skinId);
						}

						bgList [i].sprite = BuildingManager.GetInstance ().GetWallpaperSpriteOfName (imageName);
						bgList [i].SetNativeSize ();
					}
				}
			}
			// Walls follow the same naming rule as the backgrounds.
			for (int i = 0; i < wallList.Count; i++) {
				if (wallList [i] != null) {
					//拆分精灵名称
					string[] str = wallList [i].sprite.name.Split ('@');
					if (str [0] != null) {
						string imageName = str [0];
						if (skinId != 1 && !imageName.Equals ("09")) {
							imageName = imageName + "@" + ShopCenterManager.GetInstance ().TransformSceneSkinServerToClient (skinId);
						}

						wallList [i].sprite = BuildingManager.GetInstance ().GetWallpaperSpriteOfName (imageName);
						wallList [i].SetNativeSize ();
					}
				}
			}
		}


        public void FixedUpdate ()
        {
            if(!FriendManager.instance.IsVisiting())
            {
                // Patients are spawned only on the player's own map.
                DoRandomPatientOperation();
            }
        }
		// Update is called once per frame
		public void Update ()
		{
			// Animated scaling runs first, so the clamp used by this frame's camera moves already
			// matches this frame's scale.
			_ChangeScaleTo ();
			// Depth is resorted at most once per depthRefreshTime, and only when something flagged
			// it.
			if (this._refreshCount < this.depthRefreshTime) {
				this._refreshCount += Time.deltaTime;
			} else {
				this._refreshCount = 0f;
				if (this.isNeedUpdateDepth) {
					QuavaNixDataManager.instance.ResortDepth ();

					this.isNeedUpdateDepth = false;
				}
			}

			// 优先识别镜头是否被锁定
			if (this._cameraFocusTarget != _diabledPos) {
				// A pending focus target takes priority over follow and slide; only one of the
				// three moves the camera in a frame.
				var target = _cameraFocusTarget;

				if (Vector2.Distance(cameraParent.localPosition, target) < 0.1f) {
					cameraParent.localPosition = target;
					this._cameraFocusTarget = this._diabledPos;
				} else {

					var middleVal = cameraParent.localPosition;
					this.SetCameraPos (Vector2.Lerp (cameraParent.localPosition, target, 0.2f));

					// 如果镜头已经调整至顶端，则直接取消定点
					if (middleVal == cameraParent.localPosition) {
						// If clamping left the camera where it was, the target lies outside the
						// limits and can never be reached, so the focus is dropped.
						this._cameraFocusTarget = this._diabledPos;
					}
				}
			}

            //跟随
			else if(_cameraFollowTarget != null && _cameraFocusTarget == _diabledPos)
            {
                var target = this.transform.InverseTransformPoint(_cameraFollowTarget.transform.position);

                if(Vector2.Distance(cameraParent.localPosition, target) < 0.1f)
                {
				    SetCameraPos (target);
                }
                else
                {
				    SetCameraPos (Vector2.Lerp (cameraParent.localPosition, target, 0.2f));
                }
            }
			// 拖动滑动
            else if (this._sliding)
			{
				// Inertia moves by speed×dt and lowers the speed by resistance×dt. The slide ends
				// when the speed flips direction or the clamp stops movement; e.g. 700 units/s
				// against 3500 stops after 0.2 s, about 70 units later.
				this.SetCameraPos ((Vector2)cameraParent.localPosition + (Vector2)this._slideSpeed * Time.deltaTime);
				this._slideSpeed -= this._slideResistance * Time.deltaTime;

				if (Vector3.Dot(this._slideSpeed, this._slideResistance) < 0f || this._lastCameraPos == this.cameraParent.localPosition)
				{
					this._sliding = false;
				}

				this._lastCameraPos = this.cameraParent.localPosition;
			}
        }

		private float scaleOffset = 0;
		private float scaleTimeCount = 0;

		/// <summary>
		/// Scales to max.
		/// </summary>
		public void ScaleToMax(){
			//缩放偏移量只能为0
			if(scaleOffset != 0) scaleOffset = 0;
			// The offset is a rate per second that _ChangeScaleTo applies for about 1.5 s, so
			// going from scale 1 to a max of 5 gives 4/1.5 ≈ 2.67 per second.
			scaleOffset = this.maxScale - this.transform.localScale.x;
			scaleOffset = scaleOffset / 1.5f;
			scaleTimeCount = 0;
		}



		public void ScaleTo(Vector3 value){
			//缩放偏移量只能为0
			if(scaleOffset != 0) scaleOffset = 0;
			// Only the x component of the target is used, because scale changes are uniform.
			scaleOffset = value.x - this.transform.localScale.x;
			scaleOffset = scaleOffset / 1.5f;
			scaleTimeCount = 0;
		}

		private void _ChangeScaleTo(){

			// The counter is checked after the step is applied, so the last frame can push the
			// total slightly past the goal; ChangeCameraSize keeps the result within minScale and
			// maxScale.
			if(this.scaleOffset != 0){
				scaleTimeCount += Time.deltaTime;
				ChangeCameraSize (scaleOffset * Time.deltaTime);
				if(scaleTimeCount >= 1.5f) this.scaleOffset = 0;
			}
		}

		//手指点击到屏幕时触发
		public void OnEventClick (GameObject obj)
		{
			// A tap halts inertia; on the own map it also clears the HUD's selected building.
			this._sliding = false;

			if (!FriendManager.instance.IsVisiting ()) {
				QuavaNixHUDManager.instance.RegisterBuilding (null);
			}
		}

		//当手指拖动时触发
		public void OnEventUp (PointerEventData eventData)
		{
		}

		//手指按下时触发
		public void OnEventDown (PointerEventData eventData)
		{
		}

		//开始拖动时触发
		public void OnEventBeginDrag (PointerEventData eventData)
		{
			// Resets all drag, slide and pinch state and cancels focus, so each gesture starts
			// from the current camera position.
			this._sliding = false;
			this._dragQueue.Clear ();
			this._timeCount = 0;
			this._isTimeFull = false;
			this._dragStartPos = eventData.position;
			this._isChangingScale = false;
			this._dragStartCameraPos = cameraParent.localPosition;
			this._lastScaleDistance = 0f;
			this._cameraFocusTarget = this._diabledPos;//取消定点
		}

		//拖动进行中时触发
		public void OnEventDrag (PointerEventData eventData)
		{
			// Gestures with more than two touches are ignored.
			if (Input.touchCount > 2) {
				return;
			}
			if (Input.touchCount == 2) {
				this._isChangingScale = true;
				float distance = Vector2.Distance (Input.touches [0].position, Input.touches [1].position);

				// The first pinch frame only records the finger distance; later frames scale by
				// the change, e.g. going from 300 to 320 pixels at rate 0.008 adds 0.16.
				if (this._lastScaleDistance != 0) {
					this.ChangeCameraSize ((distance - this._lastScaleDistance) * scaleChangeRate);
				} 
					
				this._lastScaleDistance = Vector2.Distance (Input.touches [0].position, Input.touches [1].position);
			} else if (this._isChangingScale) {
				// When a pinch drops to one finger, the drag is restarted so the stale anchor does
				// not make the camera jump.
				this.OnEventBeginDrag (eventData);
			} else {
				this._dragQueue.Enqueue (eventData.position);			
				if (this._timeCount >= this.speedCclt) {
					this._dragQueue.Dequeue ();
					this._isTimeFull = true;
				} else {
					this._timeCount += Time.deltaTime;
				}
				//此处计算需要了修正：为屏幕长宽差异
				var offsetcal = QuavaNixUtility.ExchangeScreenPosToCameraLocalPos (_dragStartPos)
					- QuavaNixUtility.ExchangeScreenPosToCameraLocalPos (eventData.position);
                // The offset is start minus current, so the map follows the finger while the
                // camera moves the other way. When the move was clamped, the drag re-anchors at
                // the current finger and camera position, so reversing direction responds at once
                // instead of first undoing the overshoot.
                if(this.SetCameraPos (this._dragStartCameraPos + offsetcal))
                {
				    this._dragStartPos = eventData.position;
                    this._dragStartCameraPos = this.cameraParent.transform.localPosition;
                }
			}
		}

		//结束拖动时触发
		public void OnEventEndDrag (PointerEventData eventData)
		{

			// _isChangingScale stays set until the next begin-drag, so a gesture that pinched at
			// any point never slides.
			if (this._isChangingScale || this._dragQueue.Count == 0) {
				// 如果是按的缩放则不出现滑动
				return;
			}


			// Speed is the distance from the oldest queued point to the release point over the
			// window time: 50 units in a full 0.1 s window gives 500 units/s, negated to match the
			// camera's opposite motion.
			var pos1 = QuavaNixUtility.ExchangeScreenPosToCameraLocalPos (this._dragQueue.Dequeue ());
			var pos2 = QuavaNixUtility.ExchangeScreenPosToCameraLocalPos (eventData.position);
			this._slideSpeed = -1f * (Vector3)(pos2 - pos1) / (float)(this._isTimeFull ? this.speedCclt : this._timeCount);

			// Resistance points along the speed and is subtracted in Update, so the slide
			// decelerates at slideResistance units per second squared.
			this._slideResistance = this._slideSpeed.normalized*this.slideResistance;
			this._sliding = true;
		}

		/// <summary>
		/// Focuses the OBJ.
		/// </summary>
		/// <param name="obj">position , the coordinate is about to move</param>
		public void FocusObj(QuavaNixObj obj){
			// The object's position is stored in this transform's local space, the space Update
			// compares with cameraParent.localPosition.
			this._cameraFocusTarget = this.transform.InverseTransformPoint( obj.transform.position);
		}

		/// <summary>
		/// Registers the target for camera follow.
		/// </summary>
		/// <param name="obj">Object.</param>
		public void RegisterFollowTarget(QuavaNixObj obj)
		{
			_cameraFollowTarget = obj;
		}

		/// <summary>
		/// Releases the follow target. will release the focus status
		/// </summary>
		public void ReleaseFollowTarget()
		{
			_cameraFollowTarget = null;
			this._cameraFocusTarget = this._diabledPos;//取消定点
		}

		public void FocusObj(Vector2 pos){
			// pos is taken as already being in that local space.
			this._cameraFocusTarget = pos;
			
		}

		public void OnDestroy ()
		{
			// Clearing the cache makes the instance getter search the scene again.
			_instance = null;

		}

		#region ObjParentInterface, GridPosExchanger 接口实现

		public Vector2i gridPos
		{
			get
			{
				// The map reports grid position zero to anything that reads it through
				// GridPosExchanger.
				return Vector2i.zero;
			}
		}

		public bool IsCanThrough(Vector2i pos){
			return QuavaNixDataManager.instance.IsCanPathThrough(pos);
		}

		public void AddToBlockList(QuavaNixObj obj)
		{
			// Unlike the removal below, this requires QuavaNixDataManager.instance to exist.
			QuavaNixDataManager.instance.AddToBlock (obj);
		}

		public void RemoveFromBlockList(QuavaNixObj obj)
		{
            if(QuavaNixDataManager.instance != null)
            {//有时候出现instance为空的情况
			    QuavaNixDataManager.instance.RemoveFromBlock (obj);
            }
        }
        #endregion

        public void ChangeSceneSkinOfId(int sceneSkinId,VoidDelegate completeDel = null){

			// The callback is kept until ReplaceImage reaches its last wall sprite.
			_changeSkinCompleteDel = completeDel;

			//首先确保拥有此皮肤
			if(ShopCenterManager.GetInstance().isExistSceneSkinOfId(sceneSkinId)){
				// The id is kept in a field because the response handler receives only the JSON.
				mTempSkinId = sceneSkinId;
				BJDebug.Log ("========================需要转换场景皮肤============ID================"+sceneSkinId);
				// The swap happens only when the server answers: NetChangeSceneSkin plays the
				// loading cloud forward, then ReplaceSkin starts the ReplaceImage coroutine.
				SocketNetCommand netCmd = new SocketNetCommand((short)22019,NetChangeSceneSkin);
                netCmd.AddField("sceneId",sceneSkinId);
                SocketDelayManager.Instance.SendDelay(netCmd,true);
            }else{

				BJDebug.Log ("===============================不拥有此场景皮肤,哪里出问题了=================================");

			}
			

		}

		private int mTempSkinId;

		private void NetChangeSceneSkin(JsonValue json){

			LoadCloudController.Create().PlayForward(ReplaceSkin);

		}

		private void ReplaceSkin(){
			StartCoroutine (ReplaceImage());
		}

		/// <summary>
		/// Uses the same naming rule as InitNetSceneSkinOfId but spreads the work over frames,
		/// yielding at index 0 and at every 30th index, so a list of 70 sprites costs three yields.
		/// </summary>
		IEnumerator ReplaceImage(){

			for (int i = 0; i < bgList.Count; i++) {

				string[] str = bgList [i].sprite.name.Split ('@');
				if (str [0] != null) {
					string imageName = str [0];

					if(mTempSkinId != 1  && !imageName.Equals("09")){
						imageName = imageName + "@" + ShopCenterManager.GetInstance().TransformSceneSkinServerToClient(mTempSkinId);
                    }

                    bgList[i].sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(imageName);
					bgList [i].SetNativeSize ();
				}

				if (i % 30 == 0) {
					yield return 1;
				}


			}

			for (int i = 0; i < wallList.Count; i++) {
				
                string[] str = wallList [i].sprite.name.Split ('@');
				if (str [0] != null) {
					string imageName = str [0];

					if(mTempSkinId != 1  && !imageName.Equals("09")){
						imageName = imageName + "@" + ShopCenterManager.GetInstance().TransformSceneSkinServerToClient(mTempSkinId);
					}


                    wallList[i].sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(imageName);

					wallList [i].SetNativeSize ();
				}

				if (i % 30 == 0) {
					yield return 1;
				}

				// Completion sits inside the wall loop on its final index, after every background
				// and wall has been swapped: the callback runs, the camera focuses a fixed map
				// point and the cloud plays back.
				if(i == wallList.Count - 1){
					if (_changeSkinCompleteDel != null) {
						_changeSkinCompleteDel ();
					}
					FocusObj (new Vector2 (1517f, 799f));
					LoadCloudController.Instance.PlayReverse();
				}

			}
		}

		public void SetWallStatus(bool isHide)
		{
			// The mode flag lets SetLineHide act only while the walls are see-through.
			isHideWallMode = isHide;
			var alpha = isHide ? 0.5f : 1f;
            for (int i = 0; i < wallList.Count; i++) {
                this.wallList[i].color = new Color(1f, 1f, 1f, alpha);
            }
			// The build grid is shown only in that mode, and only when the saved setting allows
			// it.
			this.lineObj.SetActive(isHide && SessionManager.GetInstance().GetIsShowBuildLine());
		}

		public void SetLineHide(bool isShowLine)
		{
			if (isHideWallMode) {
				// The line object is toggled only on an actual change, and nothing happens while
				// the walls are opaque.
				if (isShowLine && !lineObj.activeInHierarchy) {
					this.lineObj.SetActive(true);
				} else if (!isShowLine && lineObj.activeInHierarchy) {
					this.lineObj.SetActive(false);
				}
			}
		}

		public void ChangeCameraSize (float offset)
		{
			if (offset != 0) {
				// Scale stays uniform and within minScale and maxScale. The clamp limits depend on
				// scale, so they are rebuilt and the current position is re-clamped.
				this.transform.localScale += Vector3.one * (float)offset;
				if (localScale.x >= this.maxScale) {
					this.transform.localScale = Vector3.one * this.maxScale;
				} else if (localScale.x <= this.minScale) {
					this.transform.localScale = Vector3.one * this.minScale;
				}
				this._ResetCameraClamp ();
				this._ResetCameraPos ();
			}
		}

		public void SetDepth (QuavaNixObj obj, int depth)
		{
			// Depth here is the sibling order under the parent, and later siblings draw on top.
			obj.rectTransform.SetSiblingIndex (depth);
		}

		public void AddNewObj(QuavaNixObj obj)
		{
			// Removes the sorting canvas that TopOrNot may have added, so the object sorts by
			// sibling order again. GraphicRaycaster requires a Canvas, so the raycaster has to be
			// destroyed first.
			var canvas = obj.gameObject.GetComponent<Canvas> ();
			if (canvas != null) {
				DestroyImmediate (obj.gameObject.GetComponent<GraphicRaycaster> ());
				DestroyImmediate (canvas);
			}
            //!!!所有panel父节点
            if(obj.rectTransform.parent != objParent)
            {
			    QuavaNixUtility.SetParent (obj.gameObject, objParent.gameObject);
            }
		}

		public void AddToDepthList(QuavaNixObj obj)
		{
			// The object is registered, parented, then flagged for a resort at the next timer
			// expiry in Update.
			QuavaNixDataManager.instance.AddToMainDepth (obj);
			AddNewObj (obj);
			isNeedUpdateDepth = true;
		}

		public void RemoveFromDepthList(QuavaNixObj obj)
		{
            if(QuavaNixDataManager.instance != null)
            {//偶尔发现空指针 在组队界面
			    QuavaNixDataManager.instance.RemoveFromMainDepth (obj);
            }
        }

		/// <summary>
		/// Tops the or not. Mainly for buildingObj use.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="isTop">If set to <c>true</c> is top.</param>
		public void TopOrNot (QuavaNixObj obj,bool isTop)
		{
			// An override-sorting Canvas at order 50 takes the object out of sibling ordering, and
			// the GraphicRaycaster keeps it clickable under its own canvas. Both are added once,
			// and later calls reuse them.
			if (isTop) {
				Canvas canvas = obj.gameObject.GetComponent<Canvas> ();
				if (canvas == null) {
					canvas = obj.gameObject.AddComponent<Canvas> ();
					canvas.overrideSorting = true;
					canvas.sortingOrder = 50;
					obj.gameObject.AddComponent <GraphicRaycaster>();
				
				}
                if(obj.rectTransform.parent != objParent)
                {			
				    QuavaNixUtility.SetParent (obj.gameObject, objParent.gameObject);
                }
			} else {
				// Lowering the object strips that canvas through AddNewObj.
				AddNewObj (obj);
			}
		}

		public bool SetCameraPos(Vector2 newPos)
		{
			bool isFilte = false;
			this.cameraParent.transform.localPosition = _FilteCameraPos (newPos, out isFilte);
			return isFilte;
		}


		public Vector2i GetRandomAvailablePosition(Vector2i pos)
		{

			return QuavaNixDataManager.instance.GetRandomAvailablePosition(pos);
		}

		#region Scene
		/// <summary>
		/// 屏蔽地图滑动
		/// </summary>

		Vector2 _FilteCameraPos(Vector2 newPos, out bool isFilte)
		{
			isFilte = false;

			if (newPos.y > this._cameraClamp.x)
			{
				newPos.y = this._cameraClamp.x;
				isFilte = true;
			}
			else if (newPos.y < this._cameraClamp.y)
			{
				newPos.y = this._cameraClamp.y;
				isFilte = true;
			}

			if (newPos.x < this._cameraClamp.z)
			{
				newPos.x = this._cameraClamp.z;
				isFilte = true;
			}
			else if (newPos.x > this._cameraClamp.w)
			{
				newPos.x = this._cameraClamp.w;
				isFilte = true;
			}

			return newPos;

		}

		void _ResetCameraClamp()
		{
			// The int cast applies to cellSize alone and rows use integer division, so a partial
			// last row is ignored: 256×256 cells, 10 columns and 85 children give a 2560×2048
			// board.
			int boardWidth = (int)this.bgGrid.cellSize.x * this.bgGrid.constraintCount;
			int boardHeight = (int)this.bgGrid.cellSize.y * (this.bgGrid.transform.childCount / this.bgGrid.constraintCount);


			// At scale 1 on a 1280×720 screen, the x margin is 640 and the y margin is 360, so y
			// is kept in [360, 1688] and x in [640, 1920]; doubling the scale halves both margins.
			float fixScreen = ((640f / localScale.x));
			float fixScreenHeight = ((640f + 0) / (NGUITools.screenSize.x)) * (NGUITools.screenSize.y) / localScale.x;

			_cameraClamp = new Vector4 (boardHeight-fixScreenHeight, fixScreenHeight, fixScreen, boardWidth - fixScreen);

		}

		void _ResetCameraPos(){
			// Re-filters the current position through the latest clamp.
			this.SetCameraPos (this.cameraParent.localPosition);
		}

		public void RefreshClosedSign(bool isCreate){
			if (isCreate) {
				if (closedSignObj == null) {
					// The sign is created once at a fixed spot under objParent; the 'as' cast
					// yields null if the created object is not a ClosedSign.
					closedSignObj = QuavaNixUtility.CreateObj ("ClosedSign", this.objParent, new Vector2 (61.68f,-3.7f)) as ClosedSign;
					closedSignObj.DownBuilding (true);

				}

			} else {
				if (closedSignObj != null) {
					closedSignObj.DeleteBuilding ();
				}
			}
		}

        //播放新手引导摄像机动画
        public void PlayNewMapGuideCameraAnim()
        {
            // On first use, the Animation component and clip are added with playAutomatically off,
            // so the clip plays only through the Play call below.
            newMapCameraAnim = cameraParent.GetComponent<Animation>();
            if (newMapCameraAnim == null)
            {
                newMapCameraAnim = cameraParent.gameObject.AddComponent<Animation>();
                newMapCameraAnim.playAutomatically = false;
                AnimationClip clip = Resources.Load<AnimationClip>("Anim/NewMapGuideCameraAnim");
                newMapCameraAnim.AddClip(clip, "NewMapGuideCameraAnim");
                newMapCameraAnim.clip = clip;
            }
            newMapCameraAnim.Play();
            if (newMapGuideGarbage == null)
            {
                // The guide's garbage object is instantiated once under underParent.
                newMapGuideGarbage = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("QuavaNixObj/NewMapGarbage"));
                QuavaNixUtility.SetParent(newMapGuideGarbage, underParent.gameObject);
            }
        }

        //销毁新手引导摄像机动画
        public void DeleteNewMapGuideCameraAnim()
        {
            if (newMapCameraAnim != null)
            {
                // After DestroyImmediate these fields compare equal to null, so the next
                // PlayNewMapGuideCameraAnim rebuilds both.
                GameObject.DestroyImmediate(newMapCameraAnim);
            }
            if (newMapGuideGarbage != null)
            {
                GameObject.DestroyImmediate(newMapGuideGarbage);
            }
        }
		#endregion
	}
}
