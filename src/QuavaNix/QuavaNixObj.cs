using System;
using UnityEngine;

namespace QuavaNix
{
    /// <summary>
    /// Base of every object on the map. minomexPos is the free position in the grid units of the
    /// depth parent; gridPos is that position rounded to a cell. Setting minomexPos places the
    /// object (on its cell when isFixPos), reports a cell change through OnPosChanged and
    /// OnGridPosUpdate, and tells onPosUpdate listeners. The depth parent holds the object in its
    /// depth list; objects sort by how far in front their footprint stands.
    /// </summary>
    public class QuavaNixObj : MonoBehaviour, GridPosExchanger, IComparable<QuavaNixObj>
    {
        public delegate void PosUpdateDelegate(QuavaNixObj obj);

        public QuavaNixObjType objType;
        /// <summary>
        /// Footprint in cells, counted from gridPos toward +x and +y.
        /// </summary>
        public Vector2 objSize = Vector2.one;
        /// <summary>
        /// Shown and depth-sorted on its cell instead of its free position.
        /// </summary>
        public bool isFixPos;
        /// <summary>
        /// A cell change asks the depth parent for a re-sort.
        /// </summary>
        public bool isAutoResetDepth = true;
        public PosUpdateDelegate onPosUpdate;

        [SerializeField]
        Vector2 _minomexPos;
        Vector2i _lastGridPos;
        ObjParentInterface _depthParent;
        RectTransform _rectTransform;
        bool _isStarted;
        bool _isObjDestroyed;
        bool _isAutoBlocked;

        public string uId { get; private set; }

        /// <summary>
        /// Set once the object is awake: setup values (block flag, operator counts) stay as the
        /// prefab gave them while the game runs.
        /// </summary>
        public bool dataLocker { get; private set; }

        /// <summary>
        /// When set, an object still without a depth parent at start takes the nearest one above
        /// it. Off by default: map objects are given their parent by whoever places them.
        /// </summary>
        public virtual bool isAutoBindParent { get { return false; } }

        /// <summary>
        /// When set, an object bound at start also closes its footprint to paths.
        /// </summary>
        public virtual bool isAutoBlock { get { return false; } }

        public RectTransform rectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = transform as RectTransform;
                    if (_rectTransform == null)
                    {
                        _rectTransform = GetComponent<RectTransform>();
                    }
                }
                return _rectTransform;
            }
        }

        public Vector2i gridPos
        {
            get { return (Vector2i)_minomexPos; }
        }

        /// <summary>
        /// Middle cell of the footprint (for an even side, the cell just past the middle).
        /// </summary>
        public Vector2i middlePos
        {
            get { return gridPos + new Vector2i((objSize.x - 1) / 2f, (objSize.y - 1) / 2f); }
        }

        /// <summary>
        /// Local offset from the object's cell to the centre of its footprint.
        /// </summary>
        public Vector3 GetCenterOffset()
        {
            return QuavaNixUtility.GetObjLocalPos((objSize - Vector2.one) / 2f) - QuavaNixUtility.GetObjLocalPos(Vector2.zero);
        }

        public Vector2 minomexPos
        {
            get { return _minomexPos; }
            set
            {
                _minomexPos = value;
                _RefreshLocalPos();
                Vector2i newPos = gridPos;
                if (newPos != _lastGridPos)
                {
                    Vector2i lastPos = _lastGridPos;
                    _lastGridPos = newPos;
                    OnPosChanged(lastPos, newPos);
                    if (_isStarted)
                    {
                        OnGridPosUpdate();
                    }
                    if (isAutoResetDepth && _depthParent != null)
                    {
                        _depthParent.isNeedUpdateDepth = true;
                    }
                }
                if (onPosUpdate != null)
                {
                    onPosUpdate(this);
                }
            }
        }

        /// <summary>
        /// Leaving a parent takes the object out of its depth list (and its block list when it
        /// closed its cells there); joining one puts it in the new list, under its depth node.
        /// </summary>
        public ObjParentInterface depthParent
        {
            get { return _depthParent; }
            set
            {
                if (_depthParent == value)
                {
                    return;
                }
                if (_depthParent != null)
                {
                    if (_isAutoBlocked)
                    {
                        _isAutoBlocked = false;
                        _depthParent.RemoveFromBlockList(this);
                    }
                    _depthParent.RemoveFromDepthList(this);
                }
                _depthParent = value;
                if (_depthParent != null)
                {
                    _depthParent.AddToDepthList(this);
                }
                _RefreshLocalPos();
            }
        }

        /// <summary>
        /// Logical removal first (OnObjDestroy), then the object itself: at the end of the frame
        /// when isDelay (safe from the object's own update), otherwise at once.
        /// </summary>
        public void DestroyThisObj(bool isDelay = false)
        {
            _ObjDestroy();
            if (isDelay)
            {
                Destroy(gameObject);
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// Front-to-back order: a larger depth stands nearer the viewer and sorts later.
        /// </summary>
        public int CompareTo(QuavaNixObj other)
        {
            if (other == null)
            {
                return 1;
            }
            float leftA, rightA, leftB, rightB;
            QuavaNixUtility.SetLeftAndRightDepth(this, out leftA, out rightA);
            QuavaNixUtility.SetLeftAndRightDepth(other, out leftB, out rightB);
            int result = (leftA + rightA).CompareTo(leftB + rightB);
            if (result == 0)
            {
                result = leftA.CompareTo(leftB);
            }
            return result;
        }

        #region Hooks
        protected virtual void OnBehaviorAwake() { }

        protected virtual void OnBehaviorStart() { }

        protected virtual void UpdateOperate() { }

        /// <summary>
        /// Logical removal from the map; runs once, before the object goes.
        /// </summary>
        protected virtual void OnObjDestroy()
        {
            if (_depthParent != null)
            {
                if (_isAutoBlocked)
                {
                    _isAutoBlocked = false;
                    _depthParent.RemoveFromBlockList(this);
                }
                _depthParent.RemoveFromDepthList(this);
            }
            if (QuavaNixDataManager.instance != null)
            {
                QuavaNixDataManager.instance.DeleteObj(this);
            }
        }

        protected virtual void OnBehaviorDestroy() { }

        protected virtual void OnPosChanged(Vector2i lastPos, Vector2i newPos) { }

        public virtual void OnGridPosUpdate() { }
        #endregion

        #region Engine callbacks
        void Awake()
        {
            uId = objType + "_" + (QuavaNixDataManager.objIndex++);
            dataLocker = true;
            _lastGridPos = gridPos;
            if (QuavaNixDataManager.instance != null)
            {
                QuavaNixDataManager.instance.CreateNewObj(this);
            }
            OnBehaviorAwake();
        }

        void Start()
        {
            if (_depthParent == null && isAutoBindParent && transform.parent != null)
            {
                ObjParentInterface parent = transform.parent.GetComponentInParent<ObjParentInterface>();
                if (parent != null)
                {
                    depthParent = parent;
                    if (isAutoBlock)
                    {
                        _isAutoBlocked = true;
                        parent.AddToBlockList(this);
                    }
                }
            }
            _RefreshLocalPos();
            _isStarted = true;
            OnBehaviorStart();
        }

        void Update()
        {
            // The map stops while it is being switched (for example when leaving a friend's
            // hospital).
            GameManager gm = GameManager.GetInstance();
            if (gm != null && gm.stopQuavaNixUpdate)
            {
                return;
            }
            UpdateOperate();
        }

        void OnDestroy()
        {
            _ObjDestroy();
            OnBehaviorDestroy();
        }
        #endregion

        void _ObjDestroy()
        {
            if (_isObjDestroyed)
            {
                return;
            }
            _isObjDestroyed = true;
            OnObjDestroy();
        }

        void _RefreshLocalPos()
        {
            if (QuavaNixDataManager.instance == null)
            {
                return;
            }
            Vector2 pos = isFixPos ? (Vector2)gridPos : _minomexPos;
            Vector3 local = QuavaNixUtility.GetObjLocalPos(pos);
            local.z = transform.localPosition.z;
            transform.localPosition = local;
        }
    }
}
