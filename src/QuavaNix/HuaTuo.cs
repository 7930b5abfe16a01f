/*
 * A clerk type that runs on a pooled EliteClerk behaviour tree and keeps its data as a HuaTuoInfo
 * bound back to it.
 */
namespace QuavaNix
{
	public class HuaTuo : QuavaNixClerk
	{
		public HuaTuo ()
		{
		}

		protected override void InitMainAI ()
		{
			mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.EliteClerk, QuavaNixClerk> (this);

		}

		public override ClerkInfo InitMyInfo (JsonValue json)
		{
			data = new HuaTuoInfo (json);
			data.BindClerk (this);
			return data;
		}
	}
}
