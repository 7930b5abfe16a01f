/*
 * Moves a creature along a list of waypoints one straight segment at a time, driven by an outside
 * call to Update each frame. The constructor picks a base speed from the creature's kind. Update
 * chooses the segment's direction, sets the matching animation, advances minomexPos and snaps to
 * the waypoint once it is reached or passed. At the last waypoint, a creature still 0.25 units or
 * more away gets the path rebuilt as one segment from where it stands. Otherwise isMoveComplete
 * becomes true and later Update calls do nothing.
 */
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

public class UpdateMove
{
    private float _speed;
    /// <summary>
    /// The full, unnormalized vector of the current segment, so position moves by segment length ×
    /// speed per second and every segment takes 1 / speed seconds: a (4, 0) segment at speed 2
    /// moves 8 units per second and ends in 0.5 s.
    /// </summary>
    private UnityEngine.Vector2 _unitV = UnityEngine.Vector2.zero;
    private List<UnityEngine.Vector2> _pathList;
    private QuavaNix.QuavaNixCreature _operator;
    private int _pathIndex;
    private QuavaNix.Anim2DState _moveDir;
    private QuavaNix.Anim2DController _animCtrl;
    /// <summary>
    /// Reused buffer for the rebuilt two-point path, so no new list is made each time.
    /// </summary>
    private List<UnityEngine.Vector2> fixList = new List<UnityEngine.Vector2>();

    /// <summary>
    /// isCustom (explicit speed) and isNotSpecial (Death movers) both make Update use _speed as is,
    /// skipping rune and activity multipliers.
    /// </summary>
    private bool isCustom;
    private bool isNotSpecial;

    /// <summary>
    /// Activity speed factor stored as effectValue - 1, so it can be added to a rune multiplier or
    /// to 1.
    /// </summary>
    private float activityAdd;

    public UpdateMove(QuavaNix.QuavaNixCreature mover, List<UnityEngine.Vector2> pathList, float speed = -1)
    {
        isCustom = false;
        isNotSpecial = false;

        _pathList = pathList;
        _operator = mover;
        _animCtrl = _operator.animCtrl;
        // Any value of 0 or below, including the default -1, falls through to a speed derived from
        // the mover's type.
        if (speed > 0)
        {
            _speed = speed;
            isCustom = true;
        }
        else if(mover is QuavaNixPatient)
        {
            QuavaNixPatient patient = (QuavaNixPatient)mover;
            // Patients walk at walkTimes × personBaseMoveSpeed, scaled further by
            // patientFearMoveSpeed when their cure failed through death.
            _speed = ((QuavaNixPatient)mover).data.config.walkTimes * GlobalConfig.GetInstance().personBaseMoveSpeed;

            if(patient.data != null && patient.data.currentState == QuavaNixObjState.CureFailed && patient.data.GetCureFailedReason() == PatientInfo.CureFailedReason.Death)
            {
                _speed *= GlobalConfig.GetInstance().patientFearMoveSpeed;
            }
        }
        else if(mover is Death)
        {
            isNotSpecial = true;

            // A Death without a target strolls, and one with a target chases, each at its own
            // multiple of the base speed.
            if(((Death)mover).target == null)
            {
                _speed = GlobalConfig.GetInstance().personBaseMoveSpeed * GlobalConfig.GetInstance().deathStrollSpeed;
            }
            else
            {
                _speed = GlobalConfig.GetInstance().personBaseMoveSpeed * GlobalConfig.GetInstance().deathChaseSpeed;
            }
        }
        else
        {
            _speed = GlobalConfig.GetInstance().personBaseMoveSpeed;
        }
        isMoveComplete = false;

        Init();
    }

    public Anim2DState moveDir
    {
        get
        {
            return _moveDir;
        }
    }

    public bool isMoveComplete { get; private set; }

    public int pathIndex
    {
        get
        {
            return _pathIndex;
        }
    }

    public List<Vector2> pathList
    {
        get
        {
            return _pathList;
        }
    }

    private void Init()
    {
        // activityAdd is set only when the activity config contains key 1003; if that key is
        // absent it stays at its default of 0.
        if(ActivityManager.GetInstance().GetConfigDic().Count != 0)
        {
            if(ActivityManager.GetInstance().GetConfigDic().ContainsKey(1003))
            {
                activityAdd = ActivityManager.GetInstance().GetEffect(ActivityEffectType.MoveIncrease).effectValue-1;
            }
        }
        else
        {
            activityAdd = 0;
        }
    }

    public void Update()
    {
        if(isMoveComplete == true)
        {
            return;
        }

        // None means no segment is in progress, so one must be chosen before moving.
        if(_moveDir == QuavaNix.Anim2DState.None)
        {
            if(_pathIndex == _pathList.Count-1)
            {
                // Even with the index already at the last point, as for a one-point path, the gap
                // to that point is checked before finishing.
                if(UnityEngine.Vector2.Distance(_pathList[_pathIndex], _operator.minomexPos) >= 0.25f)
                {
                    fixList.Clear();
                    fixList.Add(_operator.minomexPos);
                    fixList.Add(_pathList[_pathIndex]);
                    // Clearing and refilling alters the list object the constructor received and
                    // pathList returns, so callers holding it see the two-point path.
                    _pathList.Clear();
                    _pathList.AddRange(fixList);
                    _moveDir = QuavaNix.Anim2DState.None;
                    _pathIndex = 0;
                    return;
                }
                isMoveComplete = true;
                return;
            }
            else
            {
                _unitV = _pathList[_pathIndex+1] - _pathList[_pathIndex];
                _moveDir = _CheckDirection(_unitV);
                // A zero-length segment from a repeated waypoint is skipped this frame without
                // moving.
                if(_moveDir == QuavaNix.Anim2DState.None)
                {
                    _pathIndex++;
                    return;
                }
            }
        }

        _animCtrl.ChangeState(_moveDir);
        
        float speed = 0;
        // Example: base 2 with a rune effectValue of 1.5 and activityAdd 0.2 gives 2 × 1.7 = 3.4,
        // and with the rune alone 2 × 1.5 = 3.
        if(isCustom == false && isNotSpecial == false)
        {
            if(RuneManager.instance.HasRune(GoodsEffectType.MoveSpeedUp) == true)
            {
                if(ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MoveIncrease))
                {
                    speed = _speed * (RuneManager.instance.GetRune(GoodsEffectType.MoveSpeedUp).config.effectValue+activityAdd);
                }
                else
                {
                    speed = _speed * RuneManager.instance.GetRune(GoodsEffectType.MoveSpeedUp).config.effectValue;
                }
            }
            else if(ActivityManager.GetInstance().ContainActivity(ActivityEffectType.MoveIncrease))
            {
                // As in the rune branches, this result is kept unrounded, so 3 × 1.2 = 3.6
                // stays 3.6.
                speed = _speed * (activityAdd + 1);
            }
            else
            {
                speed = _speed;
            }
        }
        else
        {
            speed = _speed;
        }

        _operator.minomexPos += _unitV * speed * Time.deltaTime;
        if(_CheckCurrentMoveIsEnd() == true)
        {
            // Snapping to the reached waypoint drops this frame's overshoot, so errors do not
            // build up across segments.
            _pathIndex++;

            _operator.minomexPos = _pathList[_pathIndex];
            if(_pathIndex == _pathList.Count-1)
            {
                if(UnityEngine.Vector2.Distance(_pathList[_pathIndex], _operator.minomexPos) >= 0.25f)
                {
                    // Unlike the rebuild at the top of Update, this makes a new list and leaves
                    // the caller's list as it was.
                    List<UnityEngine.Vector2> list = new List<UnityEngine.Vector2>();
                    list.Add(_operator.minomexPos);
                    list.Add(_pathList[_pathIndex]);
                    _pathList = list;
                    _moveDir = QuavaNix.Anim2DState.None;
                    _pathIndex = 0;
                    return;
                }

                isMoveComplete = true;
            }
            else
            {
                // Clearing the direction makes the next Update pick the following segment.
                _moveDir = QuavaNix.Anim2DState.None;
            }
        }
    }

    private bool _CheckCanMove()
    {
        return _pathList != null && _pathIndex < _pathList.Count - 1;
    }

    /// <summary>
    /// Maps a segment vector to one of eight move states by the signs of x and y: (3, -2) gives
    /// MoveDownRight, (0, 5) gives MoveUp and (0, 0) gives None.
    /// </summary>
    private Anim2DState _CheckDirection(UnityEngine.Vector2 unitV)
    {
        if(unitV.x > 0)
        {
            if(unitV.y < 0)
            {
                return QuavaNix.Anim2DState.MoveDownRight;
            }
            else if(unitV.y == 0)
            {
                return QuavaNix.Anim2DState.MoveRight;
            }
            else if(unitV.y > 0)
            {
                return QuavaNix.Anim2DState.MoveUpRight;
            }
        }
        else if(unitV.x == 0)
        {
            if(unitV.y > 0)
            {
                return QuavaNix.Anim2DState.MoveUp;
            }
            else if(unitV.y == 0)
            {
                return QuavaNix.Anim2DState.None;
            }
            else if(unitV.y < 0)
            {
                return QuavaNix.Anim2DState.MoveDown;
            }
        }
        else if(unitV.x < 0)
        {
            if(unitV.y > 0)
            {
                return QuavaNix.Anim2DState.MoveUpLeft;
            }
            else if(unitV.y == 0)
            {
                return QuavaNix.Anim2DState.MoveLeft;
            }
            else if(unitV.y < 0)
            {
                return QuavaNix.Anim2DState.MoveDownLeft;
            }
        }
        return QuavaNix.Anim2DState.None;
    }

    /// <summary>
    /// Tests whether the mover has reached or passed the segment's end on the axes its direction
    /// uses: moving right toward x = 5, an x of 5.02 counts as ended, and diagonal moves need both
    /// axes passed.
    /// </summary>
    private bool _CheckCurrentMoveIsEnd()
    {
        // Needs _pathIndex + 1 to be in range, which holds while a segment is in progress.
        UnityEngine.Vector2 target = _pathList[_pathIndex+1];
        UnityEngine.Vector2 current = _operator.minomexPos;
        switch(_moveDir)
        {
            case QuavaNix.Anim2DState.MoveDown: return current.y <= target.y;
            case QuavaNix.Anim2DState.MoveDownLeft: return current.y <= target.y && current.x <= target.x;
            case QuavaNix.Anim2DState.MoveDownRight: return current.y <= target.y && current.x >= target.x;
            case QuavaNix.Anim2DState.MoveLeft: return current.x <= target.x;
            case QuavaNix.Anim2DState.MoveRight: return current.x >= target.x;
            case QuavaNix.Anim2DState.MoveUp: return current.y >= target.y;
            case QuavaNix.Anim2DState.MoveUpLeft: return current.y >= target.y && current.x <= target.x;
            case QuavaNix.Anim2DState.MoveUpRight: return current.y >= target.y && current.x >= target.x;
        }
        return false;
    }
}
