/*
 * Ties a QuavaNix.Fire object to the BuildingInfo state machine. Entering Down places the fire and
 * then switches straight to Normal. Entering Delete removes the building. Only these two states
 * get actions here.
 */
using UnityEngine;
using QuavaNix;

public class FireInfo : BuildingInfo {

    public QuavaNix.Fire fire;
    public FireInfo(QuavaNix.Fire fire) {
        this.fire = fire;
    }

    public override void StateActionInit()
    {
        stateAction[QuavaNixObjState.Down] = new DownFireState(this);
        stateAction[QuavaNixObjState.Delete] = new CleanFireState(this);
    }

    protected class DownFireState : StateAction
    {
        FireInfo _parentInfo;
        public DownFireState(FireInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            // DownBuilding is passed false, and the state moves on to Normal at once, so Down is
            // only a passing step. Normal has no action registered in this class.
            _parentInfo.fire.DownBuilding(false);
            _parentInfo.UpdateState(QuavaNixObjState.Normal);
        }
    }

    protected class CleanFireState : StateAction
    {
        FireInfo _parentInfo;
        public CleanFireState(FireInfo info)
        {
            _parentInfo = info;
        }

        public override void OnEnter()
        {
            _parentInfo.fire.DeleteBuilding();
        }
    }

}
