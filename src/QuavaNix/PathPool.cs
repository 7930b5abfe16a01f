/*
 * Keeps one shared pool of path segment objects made from a single prefab. MyCreate hands out a
 * waiting segment if there is one and otherwise instantiates a new one, and MyDisable hides a
 * segment and queues it for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuavaNix
{
    public class PathPool
    {
        public const string GUI_PATH = "QuavaNixObj/PathObj";

        private static PathPool instance;
        private Object pathObjPre;
        private List<PathShowItem> pathPool = new List<PathShowItem>();

        /// <summary>
        /// The prefab is loaded once, on the first call, and kept for every later instantiation.
        /// </summary>
        public static PathPool GetInstance()
        {
            if (instance == null)
            {
                instance = new PathPool();
                instance.pathObjPre = Resources.Load(GUI_PATH);
            }
            return instance;
        }

        public PathShowItem MyCreate(Vector2 minomexPos, DirectionType type, GameObject parent)
        {
            // The parent argument is used only here; a reused segment keeps the parent it was
            // first given.
            if(pathPool.Count == 0)
            {
                GameObject temp = Object.Instantiate(pathObjPre) as GameObject;

                QuavaNixUtility.SetParent(temp, parent);

                PathShowItem tempItem = temp.GetComponent<PathShowItem>();
                tempItem.SetShow(minomexPos, type);

                return tempItem;
            }

            PathShowItem item = pathPool[0];
            item.SetShow(minomexPos, type);
            pathPool.RemoveAt(0);
            return item; 
        }

        public void MyDisable(PathShowItem item)
        {
            item.SetHide();
            pathPool.Add(item);
        }

        public void Clear()
        {
            pathPool.Clear();
        }
    }
}
