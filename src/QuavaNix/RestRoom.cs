/*
 * A wall building that needs no operator type and whose AI is a pooled RestRoomOperation.
 */
namespace QuavaNix
{
    public class RestRoom : QuavaNixWallBuilding
    {
        public override QuavaNixObjType needOperatorTyp
        {
            get
            {
                return QuavaNixObjType.None;
            }
        }

        /// <summary>
        /// Entering service unlocks it in the HUD, clears the HUD's registered building and leaves
        /// build state, then calls the completion callback if one is given.
        /// </summary>
        public override void ToServerState(BaseOperationCache.OnOperationComplete onServerStartOver = null)
        {
            QuavaNixHUDManager.instance.Unlock(this);
            QuavaNixHUDManager.instance.RegisterBuilding(null);
            SetBuildingBuildState(false);
            if (onServerStartOver != null)
            {
                onServerStartOver();
            }
        }

        public override BehaviorTree.BaseBehavior GetBuildingAI()
        {
            return PoolManager.instance.GetOrCreateInstance<BehaviorTree.RestRoomOperation>();
        }
    }
}
