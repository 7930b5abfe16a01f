using System;
using System.Collections.Generic;
using UnityEngine;

namespace AStarPath
{
    /// <summary>
    /// A* search on the map grid. Steps go to the eight neighbours (straight 10, diagonal 14); a
    /// diagonal step needs both straight cells beside it open, so paths never cut a corner. A cell
    /// is open when checkPosCanThrough says so; the start cell is never tested. The path runs from
    /// the start cell to the end cell, both included; null means the end cannot be reached.
    /// </summary>
    public class AStar
    {
        /// <summary>
        /// Cells expanded before the search gives up, so an open grid without bounds still ends.
        /// </summary>
        const int MaxExpand = 200000;

        static readonly Vector2i[] Steps =
        {
            Vector2i.up, Vector2i.down, Vector2i.left, Vector2i.right,
            Vector2i.up + Vector2i.right, Vector2i.up + Vector2i.left,
            Vector2i.down + Vector2i.right, Vector2i.down + Vector2i.left,
        };

        protected Vector2i startPos;
        protected Vector2i endPos;

        public Func<Vector2i, bool> checkPosCanThrough;

        public AStar(Vector2i start, Vector2i end)
        {
            startPos = start;
            endPos = end;
        }

        public List<Vector2> GetPathList()
        {
            if (startPos == endPos)
            {
                return new List<Vector2> { startPos };
            }
            if (!_CanThrough(endPos))
            {
                return null;
            }
            var cameFrom = new Dictionary<Vector2i, Vector2i>();
            var cost = new Dictionary<Vector2i, int>();
            var closed = new HashSet<Vector2i>();
            var open = new PriorityQueue<Vector2i, int>();
            cost[startPos] = 0;
            open.Enqueue(startPos, _Estimate(startPos));
            while (open.Count > 0 && closed.Count < MaxExpand)
            {
                Vector2i cur = open.Dequeue();
                if (cur == endPos)
                {
                    return _BuildPath(cameFrom);
                }
                if (!closed.Add(cur))
                {
                    continue;
                }
                int curCost = cost[cur];
                for (int i = 0; i < Steps.Length; i++)
                {
                    Vector2i step = Steps[i];
                    Vector2i next = cur + step;
                    if (closed.Contains(next) || !_CanThrough(next))
                    {
                        continue;
                    }
                    bool diagonal = step.x != 0 && step.y != 0;
                    if (diagonal && (!_CanThrough(new Vector2i(cur.x + step.x, cur.y)) || !_CanThrough(new Vector2i(cur.x, cur.y + step.y))))
                    {
                        continue;
                    }
                    int nextCost = curCost + (diagonal ? 14 : 10);
                    int known;
                    if (cost.TryGetValue(next, out known) && known <= nextCost)
                    {
                        continue;
                    }
                    cost[next] = nextCost;
                    cameFrom[next] = cur;
                    open.Enqueue(next, nextCost + _Estimate(next));
                }
            }
            return null;
        }

        bool _CanThrough(Vector2i pos)
        {
            return checkPosCanThrough == null || checkPosCanThrough(pos);
        }

        /// <summary>
        /// Octile distance to the end cell, in step costs.
        /// </summary>
        int _Estimate(Vector2i pos)
        {
            int dx = Math.Abs(pos.x - endPos.x);
            int dy = Math.Abs(pos.y - endPos.y);
            return 10 * Math.Max(dx, dy) + 4 * Math.Min(dx, dy);
        }

        List<Vector2> _BuildPath(Dictionary<Vector2i, Vector2i> cameFrom)
        {
            var path = new List<Vector2>();
            Vector2i cur = endPos;
            path.Add(cur);
            while (cur != startPos)
            {
                cur = cameFrom[cur];
                path.Add(cur);
            }
            path.Reverse();
            return path;
        }
    }

    /// <summary>
    /// Path search for the movers, which poll isEndFind and then read resultPath (null when there
    /// is no way). The search runs whole inside StartFindPath; StopFindPath drops the result, so a
    /// search replaced by a newer one leaves nothing behind.
    /// </summary>
    public class AStarSync : AStar
    {
        public bool isEndFind { get; private set; }
        public List<Vector2> resultPath { get; private set; }

        public AStarSync(Vector2i start, Vector2i end) : base(start, end)
        {
        }

        public void StartFindPath()
        {
            resultPath = GetPathList();
            isEndFind = true;
        }

        public void StopFindPath()
        {
            resultPath = null;
            isEndFind = false;
        }
    }
}
