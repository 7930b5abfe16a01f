using System.Collections.Generic;
namespace BehaviorTree
{
    /// <summary>
    /// parm is the params array. It is empty, not null, when no extra arguments are given.
    /// </summary>
    public class BehaviorMessageData {
        public BehaviorMsgType type { get; set; }
        public object[] parm;

        public BehaviorMessageData(BehaviorMsgType t, params object[] param)
        {
            type = t;
            parm = param;
        }

    }

  
    public class BehaviorMessageCenter : UnityEngine.MonoBehaviour
    {
        public static BehaviorMessageCenter instance;

        private Queue<Msg> _behaviorMsg = new Queue<Msg>();

        //for "remove someone leave the building message".
        private Dictionary<QuavaNix.QuavaNixCreature, QueueIndex> _clearDic = new
            Dictionary<QuavaNix.QuavaNixCreature, QueueIndex>();

         void Start()
        {
             instance = this; 
        }

        /// <summary>
        /// Drains the queue each frame, including messages queued while it is handling others.
        /// </summary>
        void Update()
        {
            while (_behaviorMsg.Count != 0)
            {
                Msg m = _behaviorMsg.Dequeue();
                // A creature marked for clearing has its next "target" messages dropped. Example:
                // 3 of its messages are pending when it is marked, so those 3 are skipped, its 4th
                // is delivered, and the mark is removed.
                if (_clearDic.ContainsKey(m.target))
                {
                    QueueIndex t = _clearDic[m.target];
                    if (t.current >= t.target)
                    {
                        m.Send();
                        _clearDic.Remove(m.target);
                    }
                    else {
                        t.current++; 
                    }

                }
                else {
                    m.Send(); 
                }
            }
        }

        /// <summary>
        /// isImmediately skips the queue and any pending clear mark, and delivers in the same call.
        /// </summary>
        public void SendMessage(QuavaNix.QuavaNixCreature c, BehaviorMessageData data, bool isImmediately = false) {
            if (isImmediately)
            {
                c.mainAI.HandleMessage(data);
            }
            else {
                Msg msg = new Msg(c, data);
                _behaviorMsg.Enqueue(msg);
            }
        }

        /// <summary>
        /// Marking again overwrites the old skip count with the number of this creature's messages
        /// now queued. Other creatures' messages are not counted.
        /// </summary>
        public void ClearSomePersonMsg(QuavaNix.QuavaNixCreature c)
        {
            int count = 0;
            foreach (Msg m in _behaviorMsg)
            {
                if (m.target == c)
                    count++;
            }
            QueueIndex intt = new QueueIndex(count);
            _clearDic[c] = intt;
        }

        class Msg {
            public QuavaNix.QuavaNixCreature target; 
          
            private BehaviorMessageData _data;

            public Msg(QuavaNix.QuavaNixCreature t,
                BehaviorMessageData d) {
                target = t; 
                _data = d; 
            }

            public void Send() {
                 target.mainAI.HandleMessage(_data);
            }
        }

        class QueueIndex {
            public int current;
            public int target;
            public QueueIndex(int target) {
                current = 0;
                this.target = target;
            }
        }
    }
}
