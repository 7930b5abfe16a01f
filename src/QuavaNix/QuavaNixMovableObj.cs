using System.Collections.Generic;
using UnityEngine;

namespace QuavaNix
{
    /// <summary>
    /// Map object steered from the keyboard: the arrow keys move it at speed cells per second, and
    /// commands bound with AddCommand fire when their key goes down. Commands sit in groups
    /// (NewGroup starts one); within a group only the first key pressed this frame fires. OnMove
    /// runs every frame, with a zero step when no arrow is held.
    /// </summary>
    public class QuavaNixMovableObj : QuavaNixObj
    {
        class Command
        {
            public KeyCode key;
            public SystemDelegate.VoidDelegate action;
        }

        readonly List<List<Command>> _groups = new List<List<Command>>();

        /// <summary>
        /// While set, steps are not taken.
        /// </summary>
        protected bool banMove;

        public virtual float speed { get { return 1f; } }

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            InitController();
            WhenAwake();
        }

        protected virtual void WhenAwake() { }

        /// <summary>
        /// Clears the bindings and opens the first group.
        /// </summary>
        protected virtual void InitController()
        {
            _groups.Clear();
            NewGroup();
        }

        protected void NewGroup()
        {
            _groups.Add(new List<Command>());
        }

        protected void AddCommand(KeyCode key, SystemDelegate.VoidDelegate action)
        {
            if (_groups.Count == 0)
            {
                NewGroup();
            }
            _groups[_groups.Count - 1].Add(new Command { key = key, action = action });
        }

        protected override void UpdateOperate()
        {
            base.UpdateOperate();
            for (int i = 0; i < _groups.Count; i++)
            {
                List<Command> group = _groups[i];
                for (int j = 0; j < group.Count; j++)
                {
                    if (Input.GetKeyDown(group[j].key))
                    {
                        group[j].action();
                        break;
                    }
                }
            }
            Vector2 dir = Vector2.zero;
            if (Input.GetKey(KeyCode.UpArrow)) dir.y += 1;
            if (Input.GetKey(KeyCode.DownArrow)) dir.y -= 1;
            if (Input.GetKey(KeyCode.LeftArrow)) dir.x -= 1;
            if (Input.GetKey(KeyCode.RightArrow)) dir.x += 1;
            OnMove(dir.normalized * speed * Time.deltaTime);
        }

        /// <summary>
        /// Takes the step (unless banMove).
        /// </summary>
        protected virtual void OnMove(Vector2 moveUnit)
        {
            if (!banMove)
            {
                minomexPos += moveUnit;
            }
        }
    }
}
