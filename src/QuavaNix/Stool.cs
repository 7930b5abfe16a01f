/*
 * A usable building whose server-state start only unlocks its HUD, clears the HUD's registered
 * building, leaves build state and runs the callback. Its AI is a pooled Sit behaviour.
 */
namespace QuavaNix
{
	public class Stool : QuavaNixUsefulBuilding
	{


		public Stool ()
		{
		}

		public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null)
		{
			QuavaNixHUDManager.instance.Unlock (this);
			QuavaNixHUDManager.instance.RegisterBuilding (null);
			SetBuildingBuildState (false);
			if (onServerStartOver != null) {
				onServerStartOver ();
			}
		}
		public override BehaviorTree.BaseBehavior GetBuildingAI ()
		{
			return PoolManager.instance.GetOrCreateInstance<BehaviorTree.Sit> ();

        }
	}
}
