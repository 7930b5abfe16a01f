/*
 * A clerk type that runs on a pooled EliteClerk behaviour tree and keeps its data as an AilsaInfo
 * that is bound back to it.
 */
namespace QuavaNix
{
	public class Ailsa : QuavaNixClerk
	{
		public Ailsa ()
		{
		}

		protected override void InitMainAI ()
		{
			mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.EliteClerk,QuavaNixClerk> (this);

		}

		public override ClerkInfo InitMyInfo (JsonValue json)
		{
			data = new AilsaInfo (json);
			data.BindClerk (this);
			return data;
		}

	}


}
