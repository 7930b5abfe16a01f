/*
 * A wall building that needs no operator type. Its server-state start unlocks its HUD, clears the
 * registered building, leaves build state and runs the callback. Its AI is a pooled
 * StudyOperation.
 */
namespace QuavaNix
{
	public class StudyRoom : QuavaNixWallBuilding
	{
		

		public StudyRoom ()
		{

		}

		public override QuavaNixObjType needOperatorTyp {
			get {
				return QuavaNixObjType.None;
			}
		}

		public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null)
		{
			QuavaNixHUDManager.instance.Unlock (this);
			QuavaNixHUDManager.instance.RegisterBuilding (null);
			SetBuildingBuildState (false);
			// The callback is optional, and a null one is skipped.
			if (onServerStartOver != null) {
				onServerStartOver ();
			}
		}
		public override BehaviorTree.BaseBehavior GetBuildingAI ()
		{
			return PoolManager.instance.GetOrCreateInstance<BehaviorTree.StudyOperation> ();
        }

	}
}
