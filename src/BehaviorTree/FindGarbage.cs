/*
 * Picks the Garbage- or Shit-type object nearest to the UFO and passes it to the later steps
 * through the shared Parm table. Both lists come from the data manager and are sorted by Vector2
 * distance from the UFO, and the closer of the two heads wins. The work is done in Activate
 * itself. With a target, it writes target, targetBuilding and endPos and succeeds. With both lists
 * null or empty, it succeeds and sends GO_HOME to the UFO instead.
 */
using System.Collections.Generic;

namespace BehaviorTree
{
    /***
     * 寻找目标垃圾
     */
    public class FindGarbage : BaseBehavior, ISoluble
    {
        private QuavaNix.UFO _ufo;
        public override BehaviorType behavior
        {
            get { return BehaviorType.FindGarbage; }
        }

        /***
         * 重置数据
         */
        public override void ResetData()
        {
            base.ResetData();
        }

        /***
         * 清空数据
         */
        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _ufo = (QuavaNix.UFO)Parm["operator"];
            // Either list may be null or empty, so each one is checked on its own below.
            List<QuavaNix.QuavaNixObj> _garbageObjs = QuavaNix.QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage);
            List<QuavaNix.QuavaNixObj> _shitObjs = QuavaNix.QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit);
            if ((_garbageObjs == null || _garbageObjs.Count == 0) && (_shitObjs == null || _shitObjs.Count == 0))   //没有垃圾，此行为状态置为结束
            {
                state = BehaviorState.Success;
                BehaviorMessageCenter.instance.SendMessage(_ufo,
                        new BehaviorMessageData(BehaviorMsgType.GO_HOME), true);
                return;
            }

            QuavaNix.Garbage ga = null;
            if (_garbageObjs != null && _garbageObjs.Count > 0)
            {
                // Ascending sort by distance puts the nearest object at index 0. Equal distances
                // compare as 0, and List.Sort is not stable, so ties may come back in any order.
                _garbageObjs.Sort((a, b) =>
                {
                    float disA = UnityEngine.Vector2.Distance(_ufo.minomexPos, a.minomexPos);
                    float disB = UnityEngine.Vector2.Distance(_ufo.minomexPos, b.minomexPos);
                    if (disA > disB)
                    {
                        return 1;
                    }
                    else if (disA < disB)
                    {
                        return -1;
                    }
                    return 0;
                });

                ga = (QuavaNix.Garbage)_garbageObjs[0];
            }

            if(_shitObjs != null && _shitObjs.Count > 0)
            {
                _shitObjs.Sort((a, b) =>
                {
                    float disA = UnityEngine.Vector2.Distance(_ufo.minomexPos, a.minomexPos);
                    float disB = UnityEngine.Vector2.Distance(_ufo.minomexPos, b.minomexPos);
                    if (disA > disB)
                    {
                        return 1;
                    }
                    else if (disA < disB)
                    {
                        return -1;
                    }
                    return 0;
                });

                // A Shit object replaces the garbage pick only when it is strictly closer. For
                // example, garbage at 3 and shit at 2 picks the shit, while at equal distance the
                // garbage stays.
                if (ga != null)
                {
                    if(UnityEngine.Vector2.Distance(_ufo.minomexPos, ga.minomexPos) > UnityEngine.Vector2.Distance(_ufo.minomexPos, _shitObjs[0].minomexPos))
                    {
                        ga = (QuavaNix.Garbage)_shitObjs[0];
                    }
                }
                else
                {
                    ga = (QuavaNix.Garbage)_shitObjs[0];
                }
            }

            _ufo.target = ga;   //有垃圾，此行为状态置为成功
            // Later steps in the sequence read these keys from the shared Parm table.
            Parm["targetBuilding"] = ga;
            Parm["endPos"] = ga.gridPos;
            state = BehaviorState.Success;
        }

        /// <summary>
        /// Sets Success again, so a tick after Activate never leaves the step running.
        /// </summary>
        protected override void Process()
        {
            state = BehaviorState.Success;
        }

        protected override void End()
        {

        }
    }
}
