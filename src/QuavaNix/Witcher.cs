/*
 * Stands in for another clerk. Binding hides that clerk, stops its AI, and moves its data, HUD
 * state and AI onto this object, with the AI rebound to act through it; releasing hands everything
 * back in reverse. Cure results and OnUp are passed on to the bound clerk, so both need a clerk to
 * be bound. The witcher never builds an AI of its own and starts with AI switched off, while its
 * interaction points at the room's altar or cloth. A flash effect plays on request and hides
 * itself after the length of its action animation.
 */
using System.Collections;
using BehaviorTree;
using UnityEngine;

namespace QuavaNix
{
    public class Witcher : QuavaNixClerk
    {
        public WitchcraftRoom kaerMorhen;

        public Anim2DController flashEffect;

        public QuavaNixClerk youBody { get; private set; }

        private Coroutine _flashCor;
        
        public override void CureEndOperation(QuavaNixPatient patient, bool isReception = false)
        {
            // 不要华丽的操作了 直接给身体的那个人处理就好了
            youBody.CureEndOperation(patient, isReception);
        }
        
        // 作为附身杖操作的时候
        public void BindAvatarWithMe(QuavaNixClerk clerk)
        {
            personHud.gameObject.SetActive(true);
            clerk.gameObject.SetActive(false);
            
            // The clerk's AI is stopped before its AI object is taken over, so the two never run
            // at the same time.
            clerk.ChangedAIState(false);
            
            clerk.data.BindClerk(this);
            
            data = clerk.data;
            
            personHud.CloneFrom(clerk.personHud);
            
            mainAI = clerk.mainAI;
            
            ((NomalClerk) mainAI).RebindClerk(this);
            
            ChangeInteractionToAltar();
            
            ChangedAIState(true);

            youBody = clerk;
            
            minomexPos = new Vector2(8, 11);
        }

        // 关闭附身杖的时候
        public void ReleaseAvatar()
        {
            // Data and AI are handed back to the body before this object's references are cleared,
            // so the clerk is complete when it is enabled again.
            data.BindClerk(youBody);
            youBody.personHud.CloneFrom(personHud);
            ((NomalClerk) mainAI).RebindClerk(youBody);
            
            ChangedAIState(false);
            mainAI = null;
            data = null;
            
            youBody.gameObject.SetActive(true);
            youBody.ChangedAIState(true);
            
            personHud.gameObject.SetActive(false);
            minomexPos = new Vector2(10, 11);

            animCtrl.ChangeState(Anim2DState.StandByDown, false);
        }

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();

            ChangedAIState(false);

            mBuilding = kaerMorhen;
            ChangeInteractionToAltar();
        }

        /// <summary>
        /// Left empty, so the witcher only ever runs an AI borrowed from a bound clerk.
        /// </summary>
        protected override void InitMainAI()
        {
            // 不用AI
        }

        public void ChangeInteractionToAltar()
        {
            mBuildingInteractionData = kaerMorhen.altarInteraction;
            kaerMorhen.altarInteraction.occupier = this;
        }

        public void ChangeInteractionToCloth()
        {
            mBuildingInteractionData = kaerMorhen.clothInteraction;
            kaerMorhen.clothInteraction.occupier = this;
        }

        public void PlayFlashAnim()
        {
            // A flash that is already running is stopped and hidden first, so repeated calls
            // restart the effect instead of stacking timers.
            if (_flashCor != null)
            {
                StopCoroutine(_flashCor);
                flashEffect.ChangeState(Anim2DState.Hide);
            }
            
            flashEffect.ChangeState(Anim2DState.Action);
            _flashCor = StartCoroutine(_DelayHide());
        }

        private void OnDisable()
        {
            // Disabling the object stops its coroutines, so the effect is hidden here to keep it
            // from staying visible.
            if (_flashCor != null)
            {
                StopCoroutine(_flashCor);
                flashEffect.ChangeState(Anim2DState.Hide);
            }
        }

        private IEnumerator _DelayHide()
        {
            // Waits for frame count times frame time. For example, 12 frames at 0.1 s each hide
            // the effect after 1.2 s.
            yield return new WaitForSeconds(flashEffect.GetAnimData(Anim2DState.Action).frameImage.Count *
                                            flashEffect.GetAnimData(Anim2DState.Action).frameTime);
            flashEffect.ChangeState(Anim2DState.Hide);
        }

        // 离开 / 死亡等等
        public override void OnUp()
        {
            // Stops the borrowed AI, then lets the body clerk handle leaving.
            mainAI.Terminate();
            youBody.OnUp();
        }
    }
}
