/*
 * Drives a Garbage object through BuildingInfo states. Down places it and moves on to Normal.
 * Normal reports it through ToServerState. Delete first stops that server state, and only its
 * callback deletes the building. The garbage field is left unset by the constructor, so it must be
 * assigned before any state is entered.
 */
using UnityEngine;
using QuavaNix;

public class GarbageInfo : BuildingInfo {

    public Garbage garbage;
    public GarbageInfo() {

    }

    public override void StateActionInit()
    {
        stateAction[QuavaNixObjState.Down] = new DownGarbageState(this);
        stateAction[QuavaNixObjState.Normal] = new GarbageOnGroundState(this);
        stateAction[QuavaNixObjState.Delete] = new CleanGarbageState(this);
    }


    protected class DownGarbageState : StateAction
    {
        GarbageInfo _parentInfo;
        public DownGarbageState(GarbageInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            // Switching to Normal right after DownBuilding chains into
            // GarbageOnGroundState.OnEnter, so placing garbage also reports it.
            _parentInfo.garbage.DownBuilding(false);
            _parentInfo.UpdateState(QuavaNixObjState.Normal);
        }
    }

    protected class GarbageOnGroundState : StateAction
    {
        GarbageInfo _parentInfo;
        public GarbageOnGroundState(GarbageInfo info)
        {
            _parentInfo = info;
        }
        public override void OnEnter()
        {
            _parentInfo.garbage.ToServerState(null);
        }
    }


    protected class CleanGarbageState : StateAction
    {
        GarbageInfo _parentInfo;
        public CleanGarbageState(GarbageInfo info)
        {
            _parentInfo = info;
        }
        public override void OnEnter()
        {
            // Deletion runs from the callback handed to StopServerState rather than directly here.
            _parentInfo.garbage.StopServerState(_DeletObj);
        }

        void _DeletObj()
        {
            _parentInfo.garbage.DeleteBuilding();
        }
    }

}
