/*
 * A serializable interaction slot that poses whichever creature occupies it and later puts the
 * creature back. StartInteraction saves the occupier's rotation, depth parent, minomexPos and
 * animation, optionally reparents it under actionParent at a fixed position, depth and rotation,
 * and switches it and an optional receiver to their interaction animations. StopInteraction undoes
 * this on the cached creature and, when the creature is back on the map inside a building's
 * footprint, moves its minomexPos to the nearest walkable cell around that building.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavaNix {
    [System.Serializable]
    public class AnimInteraction {
        [HideInInspector]
        public QuavaNixCreature occupier;
        public RectTransform actionParent;
        public Vector2 actionPos;
        public int actionDepth;
        public Vector3 rotation;
        public Anim2DState activaterAnim;
        public Anim2DBaseController receiverAnimCtrl;
        public List<Vector2> activatePos = new List<Vector2> ();
        public Anim2DState receiverAnim;
        public SystemDelegate.VoidDelegate onInteractionRun;
        public SystemDelegate.VoidDelegate onInteractionEnd;
        private Anim2DState _originAnim;
        private Anim2DState _originReceiverAnim;
        private ObjParentInterface _originParent;
        private Vector2 _originMinomexPos;
        private Quaternion _originRotation;
        private bool _isActiving;
        private QuavaNixCreature _occupierCache;

        [HideInInspector]
        public bool isOccupy {
            get {
                return occupier != null;
            }
        }

        /// <summary>
        /// Requires occupier to be set; calls while already active do nothing, so the saved
        /// originals are never overwritten by the interaction pose.
        /// </summary>
        public void StartInteraction () {
            if (!_isActiving) {
                _isActiving = true;
                if (actionParent != null) {
                    _originRotation = occupier.rectTransform.localRotation;
                    _originParent = occupier.depthParent;
                    _originMinomexPos = occupier.minomexPos;
                    occupier.depthParent = null;
                    QuavaNixUtility.SetParent (occupier.gameObject, actionParent.gameObject);
                    occupier.rectTransform.SetSiblingIndex (actionDepth);
                    occupier.rectTransform.localPosition = actionPos;
                    occupier.rectTransform.localRotation = Quaternion.Euler (rotation);
                }
                _originAnim = occupier.animCtrl.currentState;
                occupier.animCtrl.ChangeState (activaterAnim, false);
                if (receiverAnimCtrl != null) {
                    _originReceiverAnim = receiverAnimCtrl.currentState;
                    receiverAnimCtrl.ChangeState (receiverAnim, false);
                }
                // The occupier is cached so StopInteraction restores the same creature even if
                // occupier is changed or cleared in between.
                _occupierCache = occupier;
                if (onInteractionRun != null) {
                    onInteractionRun ();
                }
            }
        }

        /// <summary>
        /// Restores the cached creature only if StartInteraction ran; _isActiving is reset either
        /// way.
        /// </summary>
        public void StopInteraction () {
            if (_isActiving) {
                if (actionParent != null) {
                    _occupierCache.gameObject.SetActive (false);
                    _occupierCache.depthParent = _originParent;
                    _occupierCache.minomexPos = _originMinomexPos;
                    _ProtectResetPos ();
                    _occupierCache.rectTransform.localRotation = _originRotation;
                    _occupierCache.gameObject.SetActive (true);
                }
                _occupierCache.animCtrl.ChangeState (_originAnim, false);
                if (receiverAnimCtrl != null) {
                    receiverAnimCtrl.ChangeState (_originReceiverAnim, false);
                }
                if (onInteractionEnd != null) {
                    onInteractionEnd ();
                }
            }
            _isActiving = false;
        }

        /// <summary>
        /// Runs only when the restored depth parent is the object manager and the creature's grid
        /// cell lies inside a building. Builds the ring of cells one step outside the footprint,
        /// from gridPos - (1,1) to gridPos + objSize. Example: a 2x3 building at (5,5) gives size
        /// (4,5) and base (4,4); the first loop adds 8 top and bottom cells, the second 6 side
        /// cells, 14 in all with no corner twice.
        /// </summary>
        private void _ProtectResetPos () {
            if (_occupierCache.depthParent == QuavaNixObjManager.instance && QuavaNixDataManager.instance.IsBuildingMapContain (_occupierCache.gridPos)) {
                QuavaNixBuilding b = QuavaNixDataManager.instance.GetBuildingByPos (_occupierCache.gridPos);
                List<Vector2i> around = new List<Vector2i> ();
                Vector2i size = new Vector2i (b.objSize.x + 2, b.objSize.y + 2);
                Vector2i basePos = b.gridPos - Vector2i.one;
                for (int i = 0; i < size.x; i++) {
                    around.Add (new Vector2i (basePos.x + i, basePos.y));
                    around.Add (new Vector2i (basePos.x + i, basePos.y + size.y - 1));
                }
                for (int i = 1; i < size.y - 1; i++) {
                    around.Add (new Vector2i (basePos.x, basePos.y + i));
                    around.Add (new Vector2i (basePos.x + size.x - 1, basePos.y + i));
                }
                // Nearest cells to the creature come first; List.Sort is not stable, so cells at
                // equal distance may come in any order.
                around.Sort ((Vector2i x, Vector2i y) => {
                    float disX = Vector2i.Distance (x, _occupierCache.gridPos);
                    float disY = Vector2i.Distance (y, _occupierCache.gridPos);
                    if (disX > disY) {
                        return 1;
                    } else if (disX < disY) {
                        return -1;
                    } else {
                        return 0;
                    }
                });
                // If no ring cell is walkable, minomexPos keeps its saved value.
                for (int i = 0; i < around.Count; i++) {
                    if (QuavaNixDataManager.instance.IsCanPathThrough (around[i])) {
                        _occupierCache.minomexPos = around[i];
                        break;
                    }
                }
            }
        }

    }
}
