/*
 * A clerk that runs the pooled EliteClerk AI and builds its info as a ZenJusticeInfo bound back to
 * itself.
 */
using BehaviorTree;

namespace QuavaNix
{
    public class ZenJustice : QuavaNixClerk
    {
        protected override void InitMainAI()
        {
            mainAI = PoolManager.instance.GetOrCreateInstance<EliteClerk, QuavaNixClerk>(this);
        }

        public override ClerkInfo InitMyInfo(JsonValue json)
        {
            data = new ZenJusticeInfo(json);
            data.BindClerk(this);
            
            return data;
        }
    }
}
