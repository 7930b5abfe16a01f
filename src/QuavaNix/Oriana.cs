/*
 * A clerk that uses the pooled EliteClerk behaviour tree and builds its own info type from JSON,
 * binding it back to itself.
 */
using BehaviorTree;
using UnityEngine;

namespace QuavaNix
{
    public class Oriana : QuavaNixClerk
    {
        protected override void InitMainAI()
        {
            mainAI = PoolManager.instance.GetOrCreateInstance<EliteClerk, QuavaNixClerk>(this);
        }

        public override ClerkInfo InitMyInfo(JsonValue json)
        {
            data = new OrianaInfo(json);
            data.BindClerk(this);
            return data;
        }
    }
}
