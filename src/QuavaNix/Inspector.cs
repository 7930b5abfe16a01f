/*
 * Runs one inspection visit. CreateInspector starts a session: it clears the shared counters,
 * spawns the inspector and sends command 25303. The creature then adds to _score through
 * InspectStep, and AddCalculateNum collects cure, death and leave counts from anywhere. Leave
 * turns those counts into score, ends the session and sends command 25304. The reply shows the
 * result. The static flag and counters are shared by every instance and last between sessions.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuavaNix
{
    public class Inspector : QuavaNixCreature
    {
        public static Vector2i inspectorBornPos = new Vector2i(62, -11);
        public override Identity identity { get { return Identity.Inspector; } }
        public bool isExamAnim { get; private set; }
        /// <summary>
        /// Blocks a second session while one is running. CreateInspector sets it, and both Leave
        /// and OnBehaviorDestroy clear it.
        /// </summary>
        public static bool isStartCalculate { get; private set; }

        /// <summary>
        /// Starts at zero for each inspector. Each step and each count adds a share to it, and
        /// every share except step one and step two is clamped between zero and its configured
        /// maximum.
        /// </summary>
        private float _score = 0f;
        [System.Serializable]
        public class HeadTip
        {
            public GameObject gameObject;
            public Anim2DController anim2DCtrl;

            public void PlayAnim(bool isGood)
            {
                gameObject.SetActive(true);
                if (isGood)
                {
                    anim2DCtrl.ChangeState(Anim2DState.ActionRight);
                }
                else
                {
                    anim2DCtrl.ChangeState(Anim2DState.ActionLeft);
                }
            }

            public void StopAnim()
            {
                gameObject.SetActive(false);
                anim2DCtrl.ChangeState(Anim2DState.Hide);
            }
        }
        public HeadTip headTip = new HeadTip();
        public enum CalculateType
        {
            CureNum,
            DeathNum,
            LeaveNum
        }
        /// <summary>
        /// CreateInspector empties this at the start of each session, so counts never carry over
        /// between sessions. A missing key reads as zero through _SafeGetCalculateNum.
        /// </summary>
        private static Dictionary<CalculateType, int> _inspectorCalculate = new Dictionary<CalculateType, int>(new FastEnumIntEqualityComparer<CalculateType>());

        /// <summary>
        /// The first call for a type stores num, and later calls add to it. For example, two calls
        /// of AddCalculateNum(DeathNum, 1) leave a count of 2.
        /// </summary>
        public static void AddCalculateNum(CalculateType type, int num)
        {
            if (!_inspectorCalculate.ContainsKey(type))
            {
                _inspectorCalculate[type] = num;
            }
            else
            {
                _inspectorCalculate[type] += num;
            }
        }

        private static int _SafeGetCalculateNum(CalculateType type)
        {
            if (!_inspectorCalculate.ContainsKey(type))
            {
                return 0;
            }
            return _inspectorCalculate[type];
        }

        private static SystemDelegate.NetDelegate nt;

        /// <summary>
        /// Returns false and does nothing if a session is already running. Otherwise it returns
        /// true after it counts the examiner, resets the counters, raises the flag, broadcasts,
        /// spawns the inspector at inspectorBornPos and sends the cheat flag as 1 or 0.
        /// </summary>
        public static bool CreateInspector(bool isCheat = false)
        {
            if (isStartCalculate)
            {
                return false;
            }

            PlayerInfo.GetInstance().examinerCount++;
            _inspectorCalculate.Clear();
            isStartCalculate = true;
            EventNotificationCenter.GetInstance().Broadcast("show_point_out", 1);
            QuavaNixObj inspectorObj = QuavaNixUtility.CreateObj("Others/Inspector", QuavaNixObjManager.instance.objParent, inspectorBornPos);
            inspectorObj.name = "Inspector";

            // _Success ignores the reply.
            SocketNetCommand nc = new SocketNetCommand(25303, _Success);
            nc.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            nc.AddField("cheat",  isCheat ? 1 : 0);
            SocketDelayManager.Instance.SendDelay(nc, false);
            return true;
        }

        private static void _Success(JsonValue json)
        {

        }

        /// <summary>
        /// isExamAnim stays true until _DelayHide clears it 1.6 seconds later and hides the head
        /// tip.
        /// </summary>
        public void PlayAnim(bool isGood)
        {
            isExamAnim = true;
            animCtrl.ChangeState(Anim2DState.Action);
            headTip.PlayAnim(isGood);
            StartCoroutine(_DelayHide());
        }

        /// <summary>
        /// A step outside 1 to 4 does nothing.
        /// </summary>
        public void InspectStep(int step)
        {
            switch (step)
            {
                case 1: _StepOne(); break;
                case 2: _StepTwo(); break;
                case 3: _StepThree(); break;
                case 4: _StepFour(); break;
            }
        }

        /// <summary>
        /// The three counts must be added before the score is sent. The flag is cleared before the
        /// send, so a new inspector can be created. Rounding to one decimal sends 12.35 as 12.4 or
        /// 12.3, depending on how the float converts to a double.
        /// </summary>
        public void Leave()
        {
            _CalculateCure();
            _CalculateDeath();
            _CalculateLeave();
            isStartCalculate = false;
            SocketNetCommand nc = new SocketNetCommand(25304, new SystemDelegate.NetDelegate(_LeaveSuccess));
            nc.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            nc.AddField("score", System.Math.Round(_score, 1));
            SocketDelayManager.Instance.SendDelay(nc, true);
        }

        protected override void OnObjDestroy()
        {
            base.OnObjDestroy();
            InspectorCarpet.instance.Leave();
        }

        protected override void OnBehaviorDestroy()
        {
            base.OnBehaviorDestroy();
            // Ends the session if the inspector is destroyed without calling Leave, so
            // CreateInspector can run again.
            isStartCalculate = false;
        }

        void _LeaveSuccess(JsonValue json)
        {
            RewardInfo reward = KnapsackManager.GetInstance().ProcessCurrency(json, true);
            // The difference must be computed before ExtraScore stores the new total. For example,
            // a server total of 30 and a stored 25 shows a gain of 5.
            InspectorResultController.Create(reward, json.Get("extraScore").GetInt() - OverviewManager.GetInstance().GetOverviewInfo().extraScore_, _score);
            OverviewManager.GetInstance().GetOverviewInfo().ExtraScore(json.Get("extraScore").GetInt());
        }

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            mainAI = PoolManager.instance.GetOrCreateInstance<BehaviorTree.InspectorBehavior, Inspector>(this);
        }

        protected override void OnBehaviorStart()
        {
            base.OnBehaviorStart();
            depthParent = QuavaNixObjManager.instance;
        }

        IEnumerator _DelayHide()
        {
            yield return new WaitForSeconds(1.6f);
            isExamAnim = false;
            headTip.StopAnim();
        }

        private void _StepOne()
        {
            int num = StateManager.GetInstance().GetStateByType(BuildType.TreeBuild);
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.INSPECTOR_SOME, num > 2), true);
            // This share is not clamped. With a green score of 10 and three tree buildings it adds
            // 7.5, and more than four buildings adds more than the configured score. The message
            // reports good when there are more than two.
            _score += GlobalConfig.GetInstance().inspectorGreenScore * num / 4f;
        }

        private void _StepTwo()
        {
            int num = StateManager.GetInstance().GetStateByType(BuildType.WarmBuild);
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.INSPECTOR_SOME, num > 2), true);
            _score += GlobalConfig.GetInstance().inspectorWarmScore * num / 4f;
        }

        private void _StepThree()
        {
            int num = 0;
            List<QuavaNixObj> objList = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage);
            if (objList != null)
            {
                // Counts only items that have no operator working on them, which means items
                // nobody is handling.
                foreach (Garbage obj in objList)
                {
                    if (obj.GetOperatorCount() == 0)
                    {
                        num++;
                    }
                }
            }
            objList = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Shit);
            if (objList != null)
            {
                foreach (HolyShit obj in objList)
                {
                    if (obj.GetOperatorCount() == 0)
                    {
                        num++;
                    }
                }
            }
            // Integer division halves the configured count. With a count of 5 the threshold is 2,
            // so the result is good only when 0 or 1 items are untended.
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.INSPECTOR_SOME, num < GlobalConfig.GetInstance().inspectorGarbageCount / 2), true);
            int allNum = GlobalConfig.GetInstance().inspectorGarbageCount;
            float score = GlobalConfig.GetInstance().inspectorGarbageScore;
            // With score 10, allNum 5 and num 2, this adds 10·3/5 = 6. If num is larger than
            // allNum, the clamp gives 0.
            _score += Mathf.Clamp(score * (allNum - num) / allNum, 0, score);
        }

        private void _StepFour()
        {
            // Returning early with no patients avoids a division by zero. In that case the step
            // sends no message and adds nothing.
            if (PatientManager.GetInstance().GetAllPatientCount() == 0)
            {
                return;
            }
            // The share of all patients who are strolling, between 0 and 1.
            float rate = (float)PatientManager.GetInstance().GetStrollPatientCount() / PatientManager.GetInstance().GetAllPatientCount();
            BehaviorTree.BehaviorMessageCenter.instance.SendMessage(this, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.INSPECTOR_SOME, rate < GlobalConfig.GetInstance().inspectorStrollManRate / 2f), true);
            float all = GlobalConfig.GetInstance().inspectorStrollManRate;
            float score = GlobalConfig.GetInstance().inspectorStrollManScore;
            // With all 0.5, rate 0.2 and score 10, this adds 10·0.3/0.5 = 6. If rate is larger
            // than all, the share is 0.
            _score += Mathf.Clamp(score * (all - rate) / all, 0, score);
        }

        private void _CalculateCure()
        {
            // This share grows with cures and is capped at the full score. With a cure score of 10
            // and a target of 4, two cures add 5, and eight cures still add 10.
            _score += Mathf.Clamp(GlobalConfig.GetInstance().inspectorCureScore * _SafeGetCalculateNum(CalculateType.CureNum) / GlobalConfig.GetInstance().inspectorCureNum, 0, GlobalConfig.GetInstance().inspectorCureScore);
        }

        private void _CalculateDeath()
        {
            float score = GlobalConfig.GetInstance().inspectorDeathScore;
            int all = GlobalConfig.GetInstance().inspectorDeathNum;
            int num = _SafeGetCalculateNum(CalculateType.DeathNum);
            // Each death lowers the share. With score 10 and all 5, one death adds 8, and five or
            // more deaths add 0.
            _score += Mathf.Clamp(score * (all - num) / all, 0, score);
        }

        private void _CalculateLeave()
        {
            float score = GlobalConfig.GetInstance().inspectorLeaveScore;
            int all = GlobalConfig.GetInstance().inspectorLeaveNum;
            int num = _SafeGetCalculateNum(CalculateType.LeaveNum);
            // Works the same way as deaths, using the leave count and its configured limit.
            _score += Mathf.Clamp(score * (all - num) / all, 0, score);
        }
    }
}
