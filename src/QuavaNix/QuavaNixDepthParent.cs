/*
 * Keeps a scrolling map view in step with the objects placed on it. Objects are parented under
 * objParent and registered with QuavaNixDataManager for depth and blocking, and a timer in Update
 * resorts depth at most once per depthRefreshTime seconds after something was added. Each frame
 * the camera parent eases toward an optional follow target. Every camera move goes through a clamp
 * built from the background grid size and the current scale, so _ResetCameraClamp must run before
 * the first SetCameraPos.
 */
using UnityEngine;

namespace QuavaNix
{
    public class QuavaNixDepthParent : MonoBehaviour, ObjParentInterface, GridPosExchanger
    {
        public RectTransform cameraParent;
        public UnityEngine.UI.GridLayoutGroup bgGrid;
        public RectTransform objParent;
        public RectTransform upParent;

        /// <summary>
        /// Assigned in Start, not Awake, so it may still be null for objects whose Start runs
        /// before this one.
        /// </summary>
        public static QuavaNixDepthParent instance;

        private bool _isNeedUpdateDepth = false;
        public bool isNeedUpdateDepth{get{return _isNeedUpdateDepth;} set{_isNeedUpdateDepth = value;}}
        public Vector2 defaultCameraPos = Vector2.zero;

        /// <summary>
        /// x is the highest and y the lowest allowed camera y; z is the lowest and w the highest
        /// allowed camera x.
        /// </summary>
        private Vector4 _cameraClamp;
        public  float depthRefreshTime = 1f;
        private float _refreshCount = 0;
        public Vector3 localScale{get{return this.transform.localScale;}}
        public Transform depthTrans{get{return objParent;}}
        private QuavaNixObj _cameraFollowTarget = null;
        private Vector2 _followLastCameraPos;

        public Vector2i gridPos {
            get {
                return Vector2i.zero;
            }
        }


        public void Start()
        {
            // Created first because the add and remove methods below all go through
            // QuavaNixDataManager.instance.
            QuavaNixDataManager.Create();
			instance = this;
            // The target may be null; Update skips following when it is.
            RegisterFollowTarget (QuavaNixPathPerson.instance);
            _ResetCameraClamp();
            SetCameraPos(defaultCameraPos);
        }

        public void Update()
        {
            // The timer resets each time it reaches depthRefreshTime, whether or not a resort is
            // pending, so a flag set just after a reset waits up to one full period.
            if(_refreshCount < this.depthRefreshTime)
            {
                _refreshCount += Time.deltaTime;
            }
            else{
                _refreshCount = 0f;
                if(isNeedUpdateDepth)
                {
                    QuavaNixDataManager.instance.ResortDepth();
                    isNeedUpdateDepth = false;
                }
            }

            //跟随
            if(_cameraFollowTarget != null)
            {
                // The target is converted into this object's local space before being compared
                // with cameraParent.localPosition.
                var target = this.transform.InverseTransformPoint(_cameraFollowTarget.transform.position);

                // Each frame closes 20% of the remaining gap, e.g. 100 to 80 to 64 units, and once
                // within 0.1 the camera jumps onto the target. Both paths still pass through the
                // clamp, so a target near the board edge is held at the limit.
                if(Vector2.Distance(cameraParent.localPosition, target) < 0.1f)
                {
                    SetCameraPos (target);
                }
                else
                {
                    SetCameraPos (Vector2.Lerp (cameraParent.localPosition, target, 0.2f));
                }

            }
        }
        public void RegisterFollowTarget(QuavaNixObj obj)
        {
            _cameraFollowTarget = obj;
        }
        public void ReleaseFollowTarget()
        {
            _cameraFollowTarget = null;
        }
        public bool IsCanThrough(Vector2i pos){
            return QuavaNixDataManager.instance.IsCanPathThrough(pos);
        }

		public void AddToBlockList(QuavaNixObj obj)
		{
			QuavaNixDataManager.instance.AddToBlock (obj);
		}

		public void RemoveFromBlockList(QuavaNixObj obj)
		{
            if(QuavaNixDataManager.instance != null)
            {//有时候出现instance为空的情况
			    QuavaNixDataManager.instance.RemoveFromBlock (obj);
            }
        }

		public void AddNewObj(QuavaNixObj obj)
		{
			QuavaNixUtility.SetParent (obj.gameObject, objParent.gameObject);
		}

        /// <summary>
        /// Flags the depth order as dirty so the next timer expiry in Update resorts it; removal
        /// does not set the flag.
        /// </summary>
        public void AddToDepthList(QuavaNixObj obj)
        {
            QuavaNixDataManager.instance.AddToMainDepth (obj);
            AddNewObj (obj);
            isNeedUpdateDepth = true;
        }

        public void RemoveFromDepthList(QuavaNixObj obj)
        {
            if(QuavaNixDataManager.instance != null)
            {
                QuavaNixDataManager.instance.RemoveFromMainDepth (obj);
            }
        }

		/// <summary>
		/// Returns true when either axis had to be clamped.
		/// </summary>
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

		/// <summary>
		/// Each axis is clamped on its own; the vertical bounds are checked upper first, the
		/// horizontal ones lower first.
		/// </summary>
		private Vector2 _FilteCameraPos(Vector2 newPos, out bool isFilte)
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

		private void _ResetCameraClamp()
		{
			// The int cast applies to cellSize alone, and the row count uses integer division, so
			// a partial last row is ignored: 256×256 cells, 10 columns and 85 children give a
			// 2560×2048 board.
			int boardWidth = (int)this.bgGrid.cellSize.x * this.bgGrid.constraintCount;
			int boardHeight = (int)this.bgGrid.cellSize.y * (this.bgGrid.transform.childCount / this.bgGrid.constraintCount);


            // The margins shrink as the scale grows. At scale 1 on a 1280×720 screen, fixScreen is
            // 640 and fixScreenHeight is 640/1280×720 = 360, so on the board above, y is kept in
            // [360, 1688] and x in [640, 1920].
            float fixScreen = ((640f / localScale.x));
			float fixScreenHeight = ((640f + 0) / (NGUITools.screenSize.x)) * (NGUITools.screenSize.y) / localScale.x;

			_cameraClamp = new Vector4(boardHeight-fixScreenHeight, fixScreenHeight, fixScreen, boardWidth - fixScreen);

		}
	}

}
