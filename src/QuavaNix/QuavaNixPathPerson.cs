/*
 * A movable marker for drawing a set of walkable grid cells by hand and exporting it as code. J or
 * K arms a draw or delete command, which is applied at the cell reached on the next move and then
 * cleared. Each drawn cell gets a marker object, kept in a dictionary keyed by position. Return
 * writes every marked cell into a generated PathCode class whose IsContain tests membership in a
 * HashSet.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

namespace QuavaNix
{
    public class QuavaNixPathPerson : QuavaNixMovableObj
    {
        private enum Command { None, Draw, Delete }

        public static QuavaNixPathPerson instance { get; private set; }
        /// <summary>
        /// Looked up among the children on first access and cached; the protected setter lets
        /// subclasses replace it.
        /// </summary>
        public Anim2DController animCtrl
        {
            get
            {
                if (_animCtrl == null)
                { _animCtrl = GetComponentInChildren<Anim2DController>(); }
                return _animCtrl;
            }
            protected set { _animCtrl = value; }
        }
        private Anim2DController _animCtrl;
        /// <summary>
        /// Holds one marker per grid cell; the key checks in _DrawCode and _DeleteCode keep it at
        /// most one per cell.
        /// </summary>
        private Dictionary<Vector2, GameObject> _codeDic = new Dictionary<Vector2, GameObject>();
        private Command command;
        public override float speed { get { return 5.0f; } }

        protected override void InitController()
        {
            base.InitController();
            AddCommand(KeyCode.J, _OnDraw);
            AddCommand(KeyCode.K, _OnDelete);
            AddCommand(KeyCode.Return, _OnOutput);
        }

        protected override void WhenAwake()
        {
            base.WhenAwake();
            instance = this;
            depthParent = GetComponentInParent<ObjParentInterface>();
        }

        /// <summary>
        /// The command is checked after the move, so a key press takes effect at the new cell, not
        /// the one just left.
        /// </summary>
        protected override void OnMove(Vector2 moveUnit)
        {
            base.OnMove(moveUnit);
            animCtrl.ChangeState(_CheckDirection(moveUnit), false);
            _CheckCommand();
        }

        private void _OnDraw()
        {
            command = Command.Draw;
        }

        private void _OnDelete()
        {
            command = Command.Delete;
        }

        private void _OnOutput()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("using UnityEngine;");
            sb.AppendLine("using System.Collections.Generic;");
            sb.AppendLine();
            sb.AppendLine("public static class PathCode");
            sb.AppendLine("{");
            // Each entry is emitted with a trailing comma, which C# collection initializers
            // accept, so the last one needs no special case; entry order follows the dictionary's
            // key enumeration.
            sb.AppendLine("\tprivate static HashSet<Vector2> _pathSet = new HashSet<Vector2> ");
            sb.AppendLine("\t{");
            foreach (var key in _codeDic.Keys)
            {
                sb.AppendLine("\t\tnew Vector2(" + key.x + ", " + key.y + "),");
            }
            sb.AppendLine("\t};\n\n");

            sb.AppendLine("\tpublic static bool IsContain(Vector2 pos)");
            sb.AppendLine("\t{");
            sb.AppendLine("\t\treturn _pathSet.Contains(pos);");
            sb.AppendLine("\t}");
            sb.AppendLine("}");

            // Written one level above Application.dataPath, next to the Assets folder, replacing
            // any existing file.
            using (StreamWriter sw = new System.IO.StreamWriter(Application.dataPath + "/../PathCode.cs", false, System.Text.Encoding.UTF8))
            {
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
        }

        private void _CheckCommand()
        {
            if (command == Command.Draw)
            {
                _DrawCode();
            }
            else if (command == Command.Delete)
            {
                _DeleteCode();
            }
            // Reset after every move, so one key press affects one cell only; moving without
            // pressing J or K changes nothing.
            command = Command.None;
        }

        private void _DrawCode()
        {
            if (!_codeDic.ContainsKey(gridPos))
            {
                GameObject obj = Object.Instantiate(Resources.Load("QuavaNixObj/PathObj")) as GameObject;
                QuavaNixUtility.SetParent(obj, QuavaNixDepthParent.instance.upParent.gameObject);
                obj.transform.localPosition = QuavaNixUtility.GetObjLocalPos(gridPos);
                _codeDic.Add(gridPos, obj);
            }
        }

        private void _DeleteCode()
        {
            if (_codeDic.ContainsKey(gridPos))
            {
                GameObject.DestroyImmediate(_codeDic[gridPos]);
                _codeDic.Remove(gridPos);
            }
        }

        /// <summary>
        /// Chooses one of eight move animations from the signs of x and y; for example (1, -1)
        /// gives MoveDownRight and (0, 0) gives None. Only an exact zero component counts as
        /// straight.
        /// </summary>
        private Anim2DState _CheckDirection(Vector2 unitV)
        {
            if (unitV.x > 0)
            {
                if (unitV.y < 0)
                { return Anim2DState.MoveDownRight; }
                else if (unitV.y == 0)
                { return Anim2DState.MoveRight; }
                else if (unitV.y > 0)
                { return Anim2DState.MoveUpRight; }
            }

            if (unitV.x == 0)
            {
                if (unitV.y > 0)
                { return Anim2DState.MoveUp; }
                else if (unitV.y == 0)
                { return Anim2DState.None; }
                else if (unitV.y < 0)
                { return Anim2DState.MoveDown; }
            }

            if (unitV.x < 0)
            {
                if (unitV.y > 0)
                { return Anim2DState.MoveUpLeft; }
                else if (unitV.y == 0)
                { return Anim2DState.MoveLeft; }
                else if (unitV.y < 0)
                { return Anim2DState.MoveDownLeft; }
            }

            // Reached only when a component is NaN, because every sign combination of ordinary
            // values returns above.
            return Anim2DState.None;
        }
    }
}
