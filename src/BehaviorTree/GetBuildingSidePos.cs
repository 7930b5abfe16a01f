/*
 * Finds a walkable cell in the one-cell ring around Parm "targetBuilding". It builds the ring from
 * the building's gridPos and objSize, sorts the cells by distance to the operator, and stores the
 * first cell that QuavaNixDataManager reports as path-throughable in Parm "endPos". It fails when
 * no cell is selected.
 */
using System;
using System.Collections.Generic;
using QuavaNix;

namespace BehaviorTree
{
    public class GetBuildingSidePos : BaseBehavior, ISoluble
    {
        private QuavaNixCreature _operator;
        private QuavaNixUsefulBuilding _targetBuilding;
        public GetBuildingSidePos()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.Move;
            }
        }
        public override void ResetData()
        {
            base.ResetData();
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            _targetBuilding = (QuavaNixUsefulBuilding)Parm["targetBuilding"];

            Vector2i selectPos = Vector2i.zero;

            List<Vector2i> myPosList = new List<Vector2i>();
            // The frame adds one cell on each side: a 2x3 building gives a 4x5 frame whose corner
            // is gridPos minus one on both axes.
            Vector2i targetSize = new Vector2i(_targetBuilding.objSize.x + 2, _targetBuilding.objSize.y + 2);
            Vector2i startPoint = _targetBuilding.gridPos-Vector2i.one;
            // The first and last rows take every x, corners included.
            for (int i = 0; i < targetSize.x; i++)
            {
                myPosList.Add(new Vector2i(startPoint.x + i, startPoint.y));
                myPosList.Add(new Vector2i(startPoint.x + i, startPoint.y + targetSize.y - 1));
            }
            // The side columns skip the first and last row so corners are not added twice; the 4x5
            // example yields 8 + 6 = 14 cells.
            for (int i = 1; i < targetSize.y - 1; i++)
            {
                myPosList.Add(new Vector2i(startPoint.x, startPoint.y + i));
                myPosList.Add(new Vector2i(startPoint.x + targetSize.x - 1, startPoint.y + i));
            }


            // Ascending by distance; List.Sort is not stable, so cells at equal distance may come
            // in any order.
            myPosList.Sort((a, b) => {
                float aDistance = Vector2i.Distance(a, _operator.gridPos);
                float bDistance = Vector2i.Distance(b, _operator.gridPos);

                if (aDistance > bDistance)
                {
                    return 1;
                }
                else if (aDistance < bDistance)
                {
                    return -1;
                }
                return 0;
            });

            for (int i = 0; i < myPosList.Count; i++)
            {
                if (QuavaNixDataManager.instance.IsCanPathThrough(myPosList[i]))
                {
                    selectPos = myPosList[i];
                    break;
                }
            }

            // If nothing was selected, selectPos is still zero, and the behavior fails without
            // writing endPos.
            if (selectPos == Vector2i.zero)
            {
                state = BehaviorState.Failed;
                return;
            }
            Parm["endPos"] = selectPos;
            state = BehaviorState.Success;
        }
        protected override void Process()
        {
            state = BehaviorState.Success;
        }
        protected override void End()
        {
        }
    }
}
