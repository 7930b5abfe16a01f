/*
 * Base for people on the map: clerks, patients and other identities. It holds their behaviour
 * tree, their HUD and the building they interact with. UpdateOperate ticks mainAI each frame
 * unless ChangedAIState turned it off. The HUD is created lazily through personHud, while the
 * Hide, Display, Clear and Release helpers check the backing field so they never create it. On
 * destroy, the object leaves depth sorting and returns its HUD and AI to their pools.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorTree;
using UnityEngine;

namespace QuavaNix
{
    public class QuavaNixCreature : QuavaNixClickableObj {
        private Anim2DController _animCtrl;
        /// <summary>
        /// Found in children on first read and cached. A subclass may assign it directly.
        /// </summary>
        public Anim2DController animCtrl
        {
            get
            {
                if (_animCtrl == null)
                {
                    _animCtrl = GetComponentInChildren<Anim2DController>();
                }
                return _animCtrl;
            }
            protected set { _animCtrl = value; }
        }
        public enum Identity {
            Clerk,
            Patient,
            Death,
            UFO,
            Inspector,
            Thief,
            Scalper,
            Police
        }
        public UpdateMove curMove;

        public BehaviorTree.BehaviorComposite mainAI;

        public enum WaitState
        {
            None,
            Sit,
            Queue
        }

        /// <summary>
        /// Interaction data for the current building. StartInteraction snapshots it into the
        /// private active field, so StopInteraction stops the one that was started even if this
        /// field changes meanwhile.
        /// </summary>
        public AnimInteraction mBuildingInteractionData;
        AnimInteraction mActivateBuildingInteractionData;
        public QuavaNixUsefulBuilding mBuilding;
        public QuavaNixUsefulBuilding mWaitBuilding;
        public QuavaNixUsefulBuilding mPreWaitBuilding;
        protected PersonHudController _personHud;
        DoorParent _currentDoorParent;

        public WaitState sitState = WaitState.None;

        bool _aiTriger = true;

        public virtual Identity identity
        {
            get
            {
                return Identity.Patient;
            }
        }

        /// <summary>
        /// The first read creates the HUD through PersonHudController.Create. Members that only
        /// want to touch an existing HUD check _personHud instead.
        /// </summary>
        public PersonHudController personHud
        {
            get
            {
                if (_personHud == null)
                {
                    _personHud = PersonHudController.Create(this);
                }
                return _personHud;
            }
            set
            {
                _personHud = value;
            }
        }

        public DoorParent currentDoorParent
        {
            get
            {
                return _currentDoorParent;
            }
            // Switching door parents first removes this creature from the old parent's passengers,
            // so it is never listed by two parents.
            set
            {
                if (_currentDoorParent != null)
                {
                    _currentDoorParent.RemoveAPassanger(this);
                }
                _currentDoorParent = value;
            }
        }

        #region 头顶信息显示
        public void HideHud()
        {
            if (_personHud != null)
            {
                personHud.gameObject.SetActive(false);
            }
        }

        public void DisplayHud()
        {
            if (_personHud != null)
            {
                personHud.gameObject.SetActive(true);
            }
        }

        public void ClearHudState()
        {
            if (_personHud != null)
            {
                personHud.ClearState();
            }
        }

        public void RegisterHudState(PersonHudController.PersonState state)
        {
            personHud.RegisterState(state);
        }
        public void RegisterHudState(int value, int max)
        {
            // Creates the HUD unless it is absent and value is -1, so a -1 value never creates
            // one.
            if (_personHud != null || value != -1)
            {
                personHud.RegisterState(value, max);
            }
        }

        public void RegisterSpeedUpHud()
        {
            personHud.RegisterSpeedUp();
        }

        public void ReleaseHudState(PersonHudController.PersonState state)
        {
            if (_personHud != null)
            {
                personHud.ReleaseState(state);
            }
        }
        #endregion

        #region 与建筑交互
        public void StartInteraction()
        {
            mActivateBuildingInteractionData = mBuildingInteractionData;
            mActivateBuildingInteractionData.StartInteraction();
        }

        public void StopInteraction()
        {
            if (mActivateBuildingInteractionData != null)
            {
                mActivateBuildingInteractionData.StopInteraction();
            }
            mActivateBuildingInteractionData = null;
        }
        #endregion
        #region Droppable
        protected override void OnBehaviorStart()
        {
            QuavaNixDataManager.instance.AddToSortedDic(this);
        }

        protected override void OnObjDestroy()
        {
            base.OnObjDestroy();
            // Guarded because the data manager instance may already be null when this object is
            // destroyed.
            if (QuavaNixDataManager.instance != null)
            {
                QuavaNixDataManager.instance.RemoveFromSortedDic(this);
            }
        }

        protected override void UpdateOperate()
        {
            base.UpdateOperate();
            // The tree is ticked only while enabled. Clerks turn it off while lifted.
            if (_aiTriger)
            {
                mainAI.Update();
            }
        }

        public override void OnEventClick(GameObject obj)
        {
            // The path is shown only for creatures on the main map with an active move that are
            // not strolling, and whose subclass check passes.
            if (depthParent == QuavaNixObjManager.instance
                && curMove != null
                && mainAI.currentState != BehaviorTree.BehaviorType.Stroll && PathClickCheck())
            {
                PathShowController.GetInstance().Show(curMove);
            }
        }

        public virtual bool PathClickCheck()
        {
            return true;
        }

        public virtual void ChangedAIState(bool isActive)
        {
            _aiTriger = isActive;
        }

        /// <summary>
        /// Returns 1 by default; subclasses may override it.
        /// </summary>
        public virtual int QueueOrSit()
        {
            return 1;
        }

        public virtual void CheckNext()
        {

        }

        /// <summary>
        /// Pooled objects are recycled here rather than destroyed.
        /// </summary>
        protected override void OnBehaviorDestroy()
        {
            base.OnBehaviorDestroy();
            if (_personHud != null)
            {
                _personHud.Recycle();
            }
            if (mainAI != null)
            {
                PoolManager.instance.Recycle(mainAI);
            }
        }

        #endregion
    }
}
