/*
 * Seats a patient on its Stool, plays an animation facing away from neighbouring buildings, and
 * keeps the interaction flag on until the behavior ends.
 */
namespace BehaviorTree
{
    /***
	 * 玩家在vip座位上坐着玩手机
	 */
    public class Sit : BaseBehavior, ISoluble
    {
        private QuavaNix.QuavaNixPatient _operator;

        /// <summary>
        /// Direction values tried in this order when choosing the facing.
        /// </summary>
        private int[] _array = { 4, 2, 1, 3 };

        public override BehaviorType behavior
        {
            get { return BehaviorType.Sit; }
        }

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
            _operator = (QuavaNix.QuavaNixPatient)Parm["operator"];
            QuavaNix.DirectionType direction = _GetSitDirection();
            int index = _ExchangeDirToAnimIndex(direction);
            // The chosen direction becomes an animation index that the stool building applies to
            // this person.
            _operator.mBuilding.ChangeAPersonAnimData(_operator, index);
            _operator.StartInteraction();
        }

        protected override void Process()
        {

        }

        protected override void End()
        {
            _operator.StopInteraction();
        }

        /// <summary>
        /// Tests the stool's neighbour cell in each listed direction and returns the first one not
        /// held by a building. If all four are taken, it falls back to Down.
        /// </summary>
        QuavaNix.DirectionType _GetSitDirection()
        {
            QuavaNix.Stool stool = (QuavaNix.Stool)_operator.mBuilding;
            for (int i = 0; i < _array.Length; i++)
            {
                int dir = _array[i];
                Vector2i offset = QuavaNix.QuavaNixUtility.GetDirectionVector((QuavaNix.DirectionType)dir);
                if (!QuavaNix.QuavaNixDataManager.instance.IsBuildingMapContain(stool.gridPos + offset))
                {
                    return (QuavaNix.DirectionType)dir;
                }
            }
            return QuavaNix.DirectionType.Down;
        }

        /// <summary>
        /// Maps a facing to an animation slot. For example, Left gives 3 and Down gives 1, while
        /// Right and any unlisted value give 0.
        /// </summary>
        int _ExchangeDirToAnimIndex(QuavaNix.DirectionType type)
        {
            switch (type)
            {
                case QuavaNix.DirectionType.Up:
                    return 2;
                case QuavaNix.DirectionType.Down:
                    return 1;
                case QuavaNix.DirectionType.Left:
                    return 3;
                case QuavaNix.DirectionType.Right:
                    return 0;
                default:
                    return 0;
            }
        }
    }
}
