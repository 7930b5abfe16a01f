/*
 * Animates a worker marker on a building under construction by jumping it between fixed local
 * positions, holding each for 3 seconds and mirroring some horizontally. The building's footprint
 * width picks the position set, and Update steps through that set and wraps to its start. The
 * table is static: the first instance's Awake builds it and all later instances share it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavaNix
{
    public class BuildWorkOperation : MonoBehaviour
    {
        public QuavaNixBuilding targetBuilding;

        private static float _animDuration = 3;
        private float _animTimeCounter;

        private int _animIndex;
        private List<OperaData> _currentAnimData;

        private static Dictionary<SizeType, List<OperaData>> dataDic;

        private void Awake()
        {
            if(dataDic == null)
            {
                _InitDataDic();
            }

            // targetBuilding must already be assigned when Awake runs, since its size picks the
            // data.
            _InitMyData();
        }

        private void _InitDataDic()
        {
            // Entries capture _animDuration when the table is built, so changing it afterwards
            // does not affect an existing table.
            dataDic = new Dictionary<SizeType, List<OperaData>>(new FastEnumIntEqualityComparer<SizeType>());
            dataDic.Add(SizeType.S4x4, new List<OperaData>()
            {
                new OperaData(new Vector2(50, 0), true, _animDuration)
            });
            dataDic.Add(SizeType.S8x8, new List<OperaData>()
            {
                new OperaData(new Vector2(34, -6), false, _animDuration),
                new OperaData(new Vector2(160, -18), true, _animDuration)
            });
            dataDic.Add(SizeType.S10x10, new List<OperaData>()
            {
                new OperaData(new Vector2(42, 11), true, _animDuration),
                new OperaData(new Vector2(105, -9), false, _animDuration),
                new OperaData(new Vector2(150, 21), true, _animDuration)
            });
            dataDic.Add(SizeType.S12x12, new List<OperaData>()
            {
                new OperaData(new Vector2(45, 10), true, _animDuration),
                new OperaData(new Vector2(131, -17), false, _animDuration),
                new OperaData(new Vector2(270, -20), true, _animDuration)
            });
        }

        private void _InitMyData()
        {
            SizeType sizeType = SizeType.S4x4;
            // Widths other than 4, 8, 10 and 12 fall back to the 4x4 set.
            switch((int)targetBuilding.objSize.x)
            {
                case 4: sizeType = SizeType.S4x4; break;
                case 8: sizeType = SizeType.S8x8; break;
                case 10: sizeType = SizeType.S10x10; break;
                case 12: sizeType = SizeType.S12x12; break;
            }

            _currentAnimData = dataDic[sizeType];
            // Applies the first entry immediately so the marker is placed before the first 3 s
            // wait ends.
            _currentAnimData[_animIndex].Operate(transform);
        }

        private void Update()
        {
            _animTimeCounter += Time.deltaTime;
            // For an 8x8 building this shows (34, -6) unmirrored for 3 s, then (160, -18)
            // mirrored, then wraps back to the first entry.
            if(_animTimeCounter >= _currentAnimData[_animIndex].duration)
            {
                _animTimeCounter = 0;
                _animIndex++;
                if(_animIndex >= _currentAnimData.Count)
                {
                    _animIndex = 0;
                }

                _currentAnimData[_animIndex].Operate(transform);
            }
        }

        private class OperaData
        {
            public Vector2 pos;
            public bool isMirror;
            public float duration;

            public OperaData(UnityEngine.Vector2 pos, bool isMirror, float duration)
            {
                this.pos = pos;
                this.isMirror = isMirror;
                this.duration = duration;
            }

            public void Operate(Transform target)
            {
                target.localPosition = pos;
                // Replaces the whole scale, so any other scale on the target is lost; an x of -1
                // flips it horizontally.
                target.localScale = new Vector3(isMirror ? -1 : 1, 1, 1);
            }
        }

        private enum SizeType
        {
            S4x4,
            S8x8,
            S10x10,
            S12x12
        }
    }
}
