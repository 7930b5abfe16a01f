/*
 * Keeps a single scalper creature and its working state. ScalperInfo reads the server's
 * scalperInfo block into the patient types being served and an end time, and while that time lies
 * ahead it collects the patients of those types. Hire and stop requests go out as socket commands:
 * their success callbacks rebuild or clear that state and pass the reply to the caller's delegate,
 * which is dropped on failure. At start the state is loaded from the cached login JSON and
 * reloaded on each "fetch_player_info" event until the object is destroyed.
 */
using System.Collections.Generic;
using BehaviorTree;
using UnityEngine;

namespace QuavaNix
{
    public class Scalper : QuavaNixCreature
    {
        private QuavaNixPatient _target;

        /// <summary>
        /// Caller's callback for the pending hire or stop request. A new request overwrites it, so
        /// only the latest caller is notified.
        /// </summary>
        private SystemDelegate.NetDelegate _onNetDelegate;

        public ScalperInfo data = new ScalperInfo();

        public class ScalperInfo
        {
            /// <summary>
            /// Game time at which the service ends. ClearData sets it to 0, which makes isWorking
            /// false.
            /// </summary>
            public int endTime { get; private set; }

            /// <summary>
            /// Checked against the current game time on every read, so the service stops counting
            /// as working once endTime passes, even though nothing clears the lists.
            /// </summary>
            public bool isWorking => endTime > GameManager.GetInstance().GetCurrentTime();

            public List<QuavaNixObjType> targetType = new List<QuavaNixObjType>();

            public List<PatientInfo> targetList = new List<PatientInfo>();

            /// <summary>
            /// Both lists are cleared first, so each call replaces the previous state. The JSON
            /// must contain scalperInfo with patientsInfo (an array of type ints) and endTime.
            /// </summary>
            public void NetInit(JsonValue json)
            {
                targetType.Clear();
                targetList.Clear();

                var scalper = json.Get("scalperInfo");
                var patientsInfo = scalper.Get("patientsInfo");

                for (var i = 0; i < patientsInfo.GetLength(); i++)
                {
                    targetType.Add((QuavaNixObjType) patientsInfo.Get(i).GetInt());
                }

                endTime = scalper.Get("endTime").GetInt();
                
                // targetList is rebuilt from the patients already on the map, but only while the
                // service is working.
                if (isWorking && targetType != null)
                {
                    // 断网 / 退出时的处理
                    _InitTargetList();
                }
            }

            public void ClearData()
            {
                targetType.Clear();
                targetList.Clear();
                endTime = 0;
            }

            // 执行新增限制
            public void CheckAndAddPatient(PatientInfo info)
            {
                // VIP patients are never added, and nothing changes while the service is not
                // running.
                if (info.patient.isVip || !isWorking) return;
                if (targetType.Contains(info.config.type))
                {
                    targetList.Add(info);
                }
            }

            // 移除的时候 全都要移除
            public void CheckAndRemovePatient(PatientInfo info)
            {
                if (!isWorking) return;
                if (targetType.Contains(info.config.type))
                {
                    // List.Remove drops the first matching entry. Patients of other types are left
                    // alone.
                    targetList.Remove(info);
                }
            }

            /// <summary>
            /// Goes through every Person object and keeps those that are patients, have data, and
            /// whose objType is in targetType.
            /// </summary>
            private void _InitTargetList()
            {
                var list = QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Person);
                if (list == null)
                {
                    return;
                }
                foreach (QuavaNixCreature person in list)
                {
                    if (person.identity != Identity.Patient)
                    {
                        continue;
                    }

                    var patient = (QuavaNixPatient) person;

                    if (patient.data == null || !targetType.Contains(patient.objType))
                    {
                        continue;
                    }
                    
                    targetList.Add(patient.data);
                }
            }
        }

        public override Identity identity => Identity.Scalper;
        
        public static Scalper instance { get; private set; }

        #region target-Behavior

        /// <summary>
        /// Keeps a two-way link: the old target's myFollower is cleared before the new target's is
        /// set to this scalper. Assigning null only removes the link.
        /// </summary>
        public QuavaNixPatient target
        {
            get => _target;
            set
            {
                if (_target != null)
                {
                    _target.myFollower = null;
                }

                _target = value;
                if (_target != null)
                {
                    _target.myFollower = this;
                }
            }
        }
        
        #endregion

        #region net-callback

        // 开始代熬
        public void OnHireScalper(List<QuavaNixObjType> typeList, int time, SystemDelegate.NetDelegate netDelegate = null)
        {
            _onNetDelegate = netDelegate;

            // Type ids are sent as strings in a JSON array, together with the hire length in hours
            // and the current game time.
            var patientsInfo = JsonValue.Array();

            for (int i = 0; i < typeList.Count; i++)
            {
                patientsInfo.Add(((int)typeList[i]).ToString());
            }
            
            // On success the reply goes to _OnHireSuccess, which reloads data from it.
            var command = new SocketNetCommand(22321, _OnHireSuccess, _OnNetFailed);
            command.AddField("patientsInfo", patientsInfo);
            command.AddField("hours", time);
            command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
            SocketManager.GetInstance().Send(command);
        }

        // 停止代熬
        public void OnStopScalper(SystemDelegate.NetDelegate netDelegate = null)
        {
            _onNetDelegate = netDelegate;

            // The stop request carries no fields.
            var command = new SocketNetCommand(22322, _OnStopSuccess, _OnNetFailed);
            
            SocketManager.GetInstance().Send(command);
        }

        #endregion
        
        #region click-event

        public override void OnEventClick(GameObject obj)
        {
            // Clicks are ignored while visiting a friend.
            if (FriendManager.instance.IsVisiting()) return;

            if (!data.isWorking)
            {
                // 招代熬
                CattlePanelController.Create();
            }
            else
            {
                // 代熬工作中
                CattleIngPanelController.Create(data.targetType);
            }
        }

        #endregion

        public void FreeTarget()
        {
            if (target != null)
            {
                // The target is told it is free before the link is cut, so the message still
                // reaches it.
                BehaviorMessageCenter.instance.SendMessage(target, new BehaviorMessageData(BehaviorMsgType.YOU_ARE_FREE_NOW));
                target = null;
            }
        }

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();

            // The static instance points to the most recently awakened scalper.
            instance = this;

            mainAI = PoolManager.instance.GetOrCreateInstance<ScalperBehavior, Scalper>(this);
        } 

        protected override void OnBehaviorStart()
        {
            depthParent = QuavaNixObjManager.instance;
            
            // State is first loaded from the login JSON, then reloaded on every player-info fetch.
            // OnObjDestroy removes this listener.
            data.NetInit(PatientManager.GetInstance().loginJsonCache);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info",data.NetInit);
        }

        protected override void OnObjDestroy()
        {
            base.OnObjDestroy();
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info",data.NetInit);
        }

        private void _OnHireSuccess(JsonValue json)
        {
            // The hire reply is used both for currency and as the new scalper state, so it must
            // contain scalperInfo.
            KnapsackManager.GetInstance().ProcessCurrency(json);
            data.NetInit(json);
            _onNetDelegate?.Invoke(json);
        }

        private void _OnStopSuccess(JsonValue json)
        {
            // Stopping frees the followed patient and resets the state before the caller is
            // notified.
            FreeTarget();
            data.ClearData();
            _onNetDelegate?.Invoke(json);
        }

        private void _OnNetFailed(JsonValue json)
        {
            // On failure the caller's delegate is discarded without being called.
            _onNetDelegate = null;
        }
    }
}
