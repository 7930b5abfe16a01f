/*
 * A clerk type that runs on a pooled EliteClerk behaviour tree and stores its data as a
 * FlorenceNightingaleInfo bound back to it.
 */
namespace QuavaNix
{
	public class FlorenceNightingale : QuavaNixClerk
	{
		public FlorenceNightingale ()
		{

		}

		protected override void InitMainAI ()
		{
			mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.EliteClerk, QuavaNixClerk> (this);

        }

		public override ClerkInfo InitMyInfo (JsonValue json)
		{
			data = new FlorenceNightingaleInfo (json);
			data.BindClerk (this);
			return data;
		}
	}
}
