/*
 * Static helpers for the map. They reparent objects while keeping their layout, run coroutines on
 * the QuavaNixObjManager instance, look up sprites in Resources atlases, classify directions
 * between points, map QuavaNixObjType value ranges, copy collections and instantiate map prefabs.
 * They also convert positions between minomex grid coordinates and local, world, screen and
 * viewport space. The conversions read unitSize, unitX and unitY from QuavaNixDataManager and the
 * cameras, objParent and transform from QuavaNixObjManager, so both singletons must be ready
 * first. GetObjLocalPos maps a grid position to a local one as x·unitSize·unitX +
 * y·unitSize·unitY, and ExchangeScreenPosToMinomexPos solves that system in reverse.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuavaNix
{
    public class QuavaNixUtility
    {
        /// <summary>
        /// A prefix under a Resources folder. CreateObj and CreateMapObj append the object name, so
        /// the name Foo loads QuavaNixObj/Foo.
        /// </summary>
        public const string MY_RESOURCE_PATH = "QuavaNixObj/";

        /// <summary>
        /// SetParent keeps world position by default, which would change a RectTransform's anchors
        /// and offsets. Saving offsets, anchors, anchoredPosition3D and scale and then restoring
        /// them keeps the element laid out the same way relative to its new parent.
        /// </summary>
        public static void SetParent(GameObject target, GameObject parent)
        {
            RectTransform rect = target.GetComponent<RectTransform>();
            if (rect != null)
            {
                var size = rect.transform.localScale;
                var offsetmin = rect.offsetMin;
                var offsetmax = rect.offsetMax;
                var anchormin = rect.anchorMin;
                var anchormax = rect.anchorMax;
                var anchorpos3d = rect.anchoredPosition3D;

                rect.SetParent(parent.transform);

                rect.offsetMin = offsetmin;
                rect.offsetMax = offsetmax;
                rect.anchorMin = anchormin;
                rect.anchorMax = anchormax;
                rect.anchoredPosition3D = anchorpos3d;
                rect.transform.localScale = size;
                return;
            }
            // Objects that are not UI keep their local position and scale. Rotation is left as
            // SetParent adjusted it to keep the world rotation.
            var pos = target.transform.localPosition;
            var scale = target.transform.localScale;
            target.transform.SetParent(parent.transform);
            target.transform.localScale = scale;
            target.transform.localPosition = pos;
        }

        public static Coroutine StartCoroutine(IEnumerator coroutine)
        {
            // The coroutine is owned by the manager's MonoBehaviour, so it stops if that object is
            // deactivated or destroyed, whoever started it.
            return QuavaNixObjManager.instance.StartCoroutine(coroutine);
        }

        public static void StopCoroutine(Coroutine coroutine)
        {
            // Null is accepted and ignored, so a handle that was never started can be passed.
            if (coroutine != null)
            {
                QuavaNixObjManager.instance.StopCoroutine(coroutine);
            }
        }

        public static Sprite GetSprite(string atlasName, string spriteName)
        {
            // Loads every sprite at Atlas/QuavaNix/<atlas>/<atlas> on each call, so the atlas Ui
            // is read from Atlas/QuavaNix/Ui/Ui. The first exact name match is returned, or null
            // when none matches.
            Sprite[] sprites = Resources.LoadAll<Sprite>("Atlas/QuavaNix/" + atlasName + "/" + atlasName);
            for (int i = 0; i < sprites.Length; i++)
            {
                if (sprites[i].name == spriteName)
                {
                    return sprites[i];
                }
            }
            return null;
        }

        public static List<Sprite> GetSpriteArrayByPrefix(string atlasName, string prefix)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>("Atlas/QuavaNix/" + atlasName + "/" + atlasName);
            List<Sprite> result = new List<Sprite>();
            for (int i = 0; i < sprites.Length; i++)
            {
                // Matches names that contain prefix anywhere, not only at the start: the prefix
                // walk matches npc_walk_1. The list is empty when no name matches.
                if (sprites[i].name.Contains(prefix))
                {
                    result.Add(sprites[i]);
                }
            }
            return result;
        }

        public static DirectionType CheckDirection(Vector2 origin, Vector2 target)
        {
            // Sorts target - origin by the signs of its parts. Zero x gives Up or Down, zero y
            // gives Left or Right, and anything else gives a diagonal, so (3,-2) gives DownRight.
            // Equal points fall through to Right, and the comparisons use exact floats.
            Vector2 detal = target - origin;
            if (detal.x == 0)
            {
                if (detal.y > 0)
                {
                    return DirectionType.Up;
                }
                else if (detal.y < 0)
                {
                    return DirectionType.Down;
                }
            }
            else if (detal.y == 0)
            {
                if (detal.x < 0)
                {
                    return DirectionType.Left;
                }
                else if (detal.x > 0)
                {
                    return DirectionType.Right;
                }
            }
            else if (detal.x > 0)
            {
                if (detal.y > 0)
                {
                    return DirectionType.UpRight;
                }
                else if (detal.y < 0)
                {
                    return DirectionType.DownRight;
                }
            }
            else
            {
                if (detal.y > 0)
                {
                    return DirectionType.UpLeft;
                }
                else if (detal.y < 0)
                {
                    return DirectionType.DownLeft;
                }
            }

            return DirectionType.Right;
        }

        // 销毁父节点底下所有子节点
        public static void DestroyAllChild(Transform parent)
        {
            // DestroyImmediate removes a child from childCount at once, so the rising index skips
            // every other child, and the recursive call repeats the pass until none remain. With 5
            // children, the passes remove 3, then 1, then 1.
            if (parent.transform.childCount > 0)
            {
                for (int i = 0; i < parent.transform.childCount; i++)
                {
                    GameObject go = parent.transform.GetChild(i).gameObject;
                    UnityEngine.Object.DestroyImmediate(go);
                }

                DestroyAllChild(parent);
            }
            else
            {
                return;
            }
        }

        public static DirectionType GetDirectionOfAtoBD(Vector2 a, Vector2 b)
        {
            // Both points go through Vector2i's explicit conversion first, so fractional positions
            // give whatever direction that conversion's rounding produces.
            return GetDirectionOfAtoBD((Vector2i)a, (Vector2i)b);
        }

        /// <summary>
        /// 获取当前物体的方向
        /// </summary>
        /// <returns></returns>
        public static DirectionType GetDirectionOfAtoBD(Vector2i a, Vector2i b)
        {
            Vector2i totalV = b - a;
            return GetDirectionByVector(totalV);
        }

        public static DirectionType GetDirectionByVector(Vector2i v)
        {
            // Axis cases are tested before diagonals, so (-1,2) gives UpLeft and (0,-3) gives
            // Down. The zero vector reaches the end and gives Down, whereas CheckDirection gives
            // Right for it.
            if (v.y == 0)
            {
                if (v.x > 0)
                {
                    return DirectionType.Right;
                }
                else if (v.x < 0)
                {
                    return DirectionType.Left;
                }
            }

            if (v.x == 0)
            {
                if (v.y > 0)
                {
                    return DirectionType.Up;
                }
                else if (v.y < 0)
                {
                    return DirectionType.Down;
                }
            }

            if (v.y > 0)
            {
                if (v.x > 0)
                {
                    return DirectionType.UpRight;
                }
                else if (v.x < 0)
                {
                    return DirectionType.UpLeft;
                }
            }
            else if (v.y < 0)
            {
                if (v.x > 0)
                {
                    return DirectionType.DownRight;
                }
                else if (v.x < 0)
                {
                    return DirectionType.DownLeft;
                }
            }
            return DirectionType.Down;
        }

        public static Vector2i GetDirectionVector(DirectionType type)
        {
            // Diagonals are sums of two unit vectors, so DownLeft is down + left. Values not
            // listed give down, the same fallback as GetDirectionByVector.
            switch (type)
            {
                case DirectionType.Up:
                    return Vector2i.up;
                case DirectionType.Down:
                    return Vector2i.down;
                case DirectionType.Left:
                    return Vector2i.left;
                case DirectionType.Right:
                    return Vector2i.right;
                case DirectionType.UpRight:
                    return Vector2i.up + Vector2i.right;
                case DirectionType.DownRight:
                    return Vector2i.down + Vector2i.right;
                case DirectionType.DownLeft:
                    return Vector2i.down + Vector2i.left;
                case DirectionType.UpLeft:
                    return Vector2i.up + Vector2i.left;
                default:
                    return Vector2i.down;
            }
        }

        public static QuavaNixObjType FilteTheType(QuavaNixObjType type)
        {
            // Values from 20000 through 40000 inclusive collapse to Person. Values from 14000
            // through 15000 are rounded down to their hundred by integer division, so 14237
            // becomes 14200. Anything else is returned unchanged.
            if ((int)type >= 20000 && (int)type <= 40000)
            {
                return QuavaNixObjType.Person;
            }
            if ((int)type >= 14000 && (int)type <= 15000)
            {
                return (QuavaNixObjType)((int)type / 100 * 100);
            }
            return type;
        }

        public static QuavaNixObjType ExchangeClerkTypeToCommonClerkType(QuavaNixObjType type)
        {
            // Maps ranges a thousand wide: 21000–21999 to Doctor, 22000–22999 to Nurse and
            // 23000–23999 to Cleaner. Any other value also gives Doctor.
            if ((int)type >= 21000 && (int)type < 22000)
            {
                return QuavaNixObjType.Doctor;
            }
            if ((int)type >= 22000 && (int)type < 23000)
            {
                return QuavaNixObjType.Nurse;
            }
            if ((int)type >= 23000 && (int)type < 24000)
            {
                return QuavaNixObjType.Cleaner;
            }
            return QuavaNixObjType.Doctor;
        }

        public static List<T> CopyList<T>(List<T> origin)
        {
            // A shallow copy that holds the same element references in the same order. A null
            // origin gives null rather than an empty list.
            if (origin == null)
            {
                return null;
            }

            List<T> result = new List<T>();
            for (int i = 0; i < origin.Count; i++)
            {
                result.Add(origin[i]);
            }

            return result;
        }

        public static List<T> CopyList<T>(List<T> origin, HashSet<T> removeSet)
        {
            // Leaves out each element found in removeSet and keeps the order and duplicates of the
            // rest. Unlike the single-argument overload, origin is not null-checked.
            List<T> result = new List<T>();
            for(int i = 0; i < origin.Count; i++)
            {
                if(removeSet.Contains(origin[i]))
                {
                    continue;
                }
                result.Add(origin[i]);
            }

            return result;
        }

        public static List<T> CopyList<T>(List<T> origin, SystemDelegate.TFunc<T> removeFunc)
        {
            List<T> result = new List<T>();
            for (int i = 0; i < origin.Count; i++)
            {
                // The predicate picks what to drop, not what to keep: elements for which
                // removeFunc is true are skipped.
                if (removeFunc(origin[i]))
                {
                    continue;
                }
                result.Add(origin[i]);
            }

            return result;
        }

        //将hashset转成List
        public static List<T> CopyHashSetToList<T>(HashSet<T> origin)
        {
            List<T> result = new List<T>();
            // The order follows the set's enumeration, which HashSet does not tie to insertion
            // order.
            foreach (var value in origin)
            {
                result.Add(value);
            }
            return result;
        }

        public static DirectionType GetInvertDirection(DirectionType type)
        {
            // Each direction maps to its opposite through the centre, so DownLeft gives UpRight.
            // Values not listed give Up.
            switch (type)
            {
                case DirectionType.Up:
                    return DirectionType.Down;
                case DirectionType.Down:
                    return DirectionType.Up;
                case DirectionType.Left:
                    return DirectionType.Right;
                case DirectionType.Right:
                    return DirectionType.Left;
                case DirectionType.DownLeft:
                    return DirectionType.UpRight;
                case DirectionType.DownRight:
                    return DirectionType.UpLeft;
                case DirectionType.UpRight:
                    return DirectionType.DownLeft;
                case DirectionType.UpLeft:
                    return DirectionType.DownRight;
                default:
                    return DirectionType.Up;
            }
        }

        #region static methods
        public static QuavaNixObj CreateObj(string objName, RectTransform parent, Vector2 initPos)
        {
            // Throws if the prefab is missing under Resources/QuavaNixObj/.
            GameObject perfabs = (GameObject)GameObject.Instantiate(Resources.Load(MY_RESOURCE_PATH + objName));
            // Reparents with SetParent's layout-preserving rules. Unlike CreateMapObj, this does
            // not rename the instance or set depthParent.
            QuavaNixUtility.SetParent(perfabs, parent.gameObject);
            QuavaNixObj obj = perfabs.GetComponent<QuavaNixObj>();
            obj.minomexPos = initPos;
            return obj;
        }

        public static GameObject CreateShadow(int size)
        {
            // Size selects the prefab variant, e.g. 2 loads QuavaNixObj/Shadow/BuildingShadow2.
            GameObject prefabs = (GameObject)GameObject.Instantiate(Resources.Load("QuavaNixObj/Shadow/BuildingShadow" + size), QuavaNixObjManager.instance.shadowParent);
            return prefabs;
        }

        public static T CreateBuilding<T>(QuavaNixObjType buildType, Vector2 initPos) where T : QuavaNixBuilding
        {
            // Uses the enum member's name as the prefab name, so a member named Foo loads
            // QuavaNixObj/Foo.
            return CreateBuilding<T>(buildType.ToString(), initPos);
        }

        public static T CreateBuilding<T>(string buildingName, Vector2 initPos) where T : QuavaNixBuilding
        {
            // The cast throws if the prefab's QuavaNixObj is not of type T. CreateFunc runs after
            // depthParent and minomexPos are set.
            T building = (T)CreateMapObj(buildingName, QuavaNixObjManager.instance, initPos);
            building.CreateFunc();
            return building;
        }

        public static QuavaNixObj CreateMapObj(string objName, ObjParentInterface depthParent, Vector2 initPos)
        {
            GameObject perfabs = (GameObject)GameObject.Instantiate(Resources.Load(MY_RESOURCE_PATH + objName));
            // Renaming drops the (Clone) suffix that Instantiate adds. No parent is set here; the
            // instance stays at the scene root until the caller moves it.
            perfabs.name = objName;
            QuavaNixObj obj = perfabs.GetComponent<QuavaNixObj>();
            obj.depthParent = depthParent;
            obj.minomexPos = initPos;
            return obj;
        }
        #endregion

        #region methods
        /// <summary>
        /// 将A坐标系下的给出的局部坐标转化为B坐标系下的局部坐标
        /// </summary>
        /// <returns></returns>
        public static Vector2 ExchangeLocalPosFromAtoB(Transform A, Transform B, Vector2 pos)
        {
            // When A equals B, the trip through world space is skipped. Otherwise A's local point
            // goes to world with TransformPoint and back into B's local space, with z taken as 0
            // and dropped from the result.
            if (A == B)
            {
                return pos;
            }
            return B.InverseTransformPoint(A.TransformPoint(pos));
        }

        /// <summary>
        /// 根据网格信息变成对应的坐标信息
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetObjLocalPos(Vector2 gridPos)
        {
            // Worked example with unitSize 1, unitX (1,0.5), unitY (-1,0.5) and grid (2,1):
            // nowposx is (2,1) and nowposy is (-1,0.5), so the result is (1,1.5) plus Vector2Zero.
            var nowposx = gridPos.x * QuavaNixDataManager.instance.unitSize * QuavaNixDataManager.instance.unitX;
            var nowposy = gridPos.y * QuavaNixDataManager.instance.unitSize * QuavaNixDataManager.instance.unitY;
            return new Vector2(Vector2Zero.x + nowposx.x + nowposy.x, Vector2Zero.y + nowposx.y + nowposy.y);
        }

        /// <summary>
        /// Both fields are public and writable. Reassigning Vector2Zero shifts every GetObjLocalPos
        /// result, and Vector2One changes the far-corner offset in SetLeftAndRightDepth.
        /// </summary>
        public static Vector2 Vector2One = new Vector2(1f, 1f);
        public static Vector2 Vector2Zero = new Vector2(0f, 0f);

        /// <summary>
        /// 计算左右两边排序的深度
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="leftDepth"></param>
        /// <param name="rightDepth"></param>
        public static void SetLeftAndRightDepth(QuavaNixObj obj, out float leftDepth, out float rightDepth)
        {
            //脚底坐标
            Vector2 leftP;
            // Fixed objects use their integer gridPos and moving objects their continuous
            // minomexPos as the origin corner.
            if (obj.isFixPos)
            {
                leftP = (Vector2)obj.gridPos;
            }
            else
            {
                leftP = obj.minomexPos;
            }

            int maxDepth = QuavaNixDataManager.instance.maxDepth;

            // Depth rises as x - y rises. The right depth uses the far corner, origin + objSize -
            // 1. With maxDepth 100, origin (3,5) and size (2,1), left is 100 - (5 - 3) = 98, the
            // far corner is (4,5) and right is 100 - (5 - 4) = 99.
            leftDepth = maxDepth - (leftP.y - leftP.x);

            float maxx = leftP.x + obj.objSize.x - Vector2One.x;
            float maxy = leftP.y + obj.objSize.y - Vector2One.y;

            rightDepth = maxDepth - (maxy - maxx);
        }

        //将世界坐标转化为地图坐标
        public static void ExchangeWorldMinomexPosToLocalMinomexPos(QuavaNixObj obj)
        {
            // Rebases minomexPos from the manager's grid origin to depthParent's by adding
            // manager.gridPos - depthParent.gridPos. The method below reverses it.
            obj.minomexPos = QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(QuavaNixObjManager.instance, obj.depthParent, obj.minomexPos);
        }

        public static void ExchangeLocalMinomexPosToWorldMinomexPos(QuavaNixObj obj)
        {
            obj.minomexPos = QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(obj.depthParent, QuavaNixObjManager.instance, obj.minomexPos);
        }

        //将A1原点下的坐标转化到B2原点下的坐标
        public static Vector2 ExchangeAMinomexPosToBMinomexPos(GridPosExchanger A, GridPosExchanger B, Vector2 aPos)
        {
            try
            {
                // Shifts by the difference of the two origins: A at (10,4), B at (7,6) and aPos
                // (1,1) give (4,-1). If the try throws, for example because one of A and B is
                // null, the result is QuavaNixDataManager's GetRandomAvailablePosition called with
                // aPos.
                if (A == B)
                {
                    return aPos;
                }

                return new Vector2(A.gridPos.x - B.gridPos.x + aPos.x, A.gridPos.y - B.gridPos.y + aPos.y);
            }
            catch
            {
                return (Vector2)QuavaNixDataManager.instance.GetRandomAvailablePosition(new Vector2i(aPos.x, aPos.y));
            }
        }

        //将A 原点下的坐标转化到 B原点下坐标
        public static Vector2i ExchangeAGridPosToBGridPos(GridPosExchanger A, GridPosExchanger B, Vector2i aPos)
        {
            // Integer form of the same shift, with no catch, so a null exchanger throws here when
            // A and B differ.
            if (A == B)
            {
                return aPos;
            }

            return new Vector2i(A.gridPos.x - B.gridPos.x + aPos.x, A.gridPos.y - B.gridPos.y + aPos.y);
        }

        public static Vector2 ExchangeScreenPosToCameraLocalPos(Vector3 screenPos)
        {
            // screenPos.z sets the distance ScreenToWorldPoint uses, which changes the result for
            // a perspective camera but not for an orthographic one.
            Vector3 target = QuavaNixObjManager.instance.mapCamera.ScreenToWorldPoint(screenPos);
            return QuavaNixObjManager.instance.transform.InverseTransformPoint(target);
        }

        public static Vector2 ExchangeCameraLocalPosToScreenPos(Vector3 localPos)
        {
            // The inverse of ExchangeScreenPosToCameraLocalPos: from the manager's local space to
            // world, then through mapCamera to pixels.
            Vector3 target = QuavaNixObjManager.instance.transform.TransformPoint(localPos);
            return QuavaNixObjManager.instance.mapCamera.WorldToScreenPoint(target);
        }

        public static Vector2 ExchangeViewportPosToMinomexPos(Vector2 pos)
        {
            // Viewport coordinates from 0 to 1 are turned into pixels with z 0 before the
            // screen-to-minomex solve.
            Vector3 screenPos = QuavaNixObjManager.instance.mapCamera.ViewportToScreenPoint(pos);
            return ExchangeScreenPosToMinomexPos(screenPos);
        }

        /// <summary>
        /// 转化经度纬度坐标到屏幕坐标
        /// </summary>
        /// <returns></returns>
        public static Vector2 ExchangeMinomexPosToScreenPos(Vector2 minomexPos)
        {
            // Grid to objParent-local with GetObjLocalPos, then to world and through mapCamera to
            // pixels. ExchangeScreenPosToMinomexPos reverses this.
            Vector3 target = QuavaNixObjManager.instance.objParent.TransformPoint(GetObjLocalPos(minomexPos));
            return QuavaNixObjManager.instance.mapCamera.WorldToScreenPoint(target);
        }

        /// <summary>
        /// 屏幕坐标转化成经度纬度坐标
        /// 推导：world.x = unitSize * minomex.x * unitX.x + unitSize * minomex.y * unitY.x + objParent.transform.x
        ///       world.y = unitSize * minomex.x * unitX.y + unitSize * minomex.y * unitY.y + objParent.transform.y
        /// </summary>
        /// <returns></returns>
        public static Vector2 ExchangeScreenPosToMinomexPos(Vector3 screenPos)
        {
            // Solves local = unitSize·(mx·unitX + my·unitY) for my by cross-multiplying to remove
            // mx, which needs unitX and unitY not to be parallel. With the GetObjLocalPos example,
            // local (1,1.5) gives my = (0.5 - 1.5)/(1·(-0.5 - 0.5)) = 1, then mx = (1 -
            // 1·1·(-1))/1 = 2.
            Vector3 target = QuavaNixObjManager.instance.mapCamera.ScreenToWorldPoint(screenPos);
            Vector2 withTransPos = QuavaNixObjManager.instance.objParent.InverseTransformPoint(target);
            float minomexY = (withTransPos.x * QuavaNixDataManager.instance.unitX.y - withTransPos.y * QuavaNixDataManager.instance.unitX.x) /
                (QuavaNixDataManager.instance.unitSize * (QuavaNixDataManager.instance.unitY.x * QuavaNixDataManager.instance.unitX.y - QuavaNixDataManager.instance.unitY.y * QuavaNixDataManager.instance.unitX.x));
            // Substitutes minomexY back into the x equation, which needs unitX.x to be nonzero.
            float minomexX = (withTransPos.x - minomexY * QuavaNixDataManager.instance.unitSize * QuavaNixDataManager.instance.unitY.x) / (QuavaNixDataManager.instance.unitSize * QuavaNixDataManager.instance.unitX.x);
            return new Vector2(minomexX, minomexY);
        }
        #endregion
    }
}
