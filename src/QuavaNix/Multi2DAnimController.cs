using System.Collections.Generic;

namespace QuavaNix
{
    /// <summary>
    /// Drives several frame animators as one (for example the parts of a door or a helicopter):
    /// every state change and alpha goes to each animator in animList.
    /// </summary>
    public class Multi2DAnimController : Anim2DBaseController
    {
        public List<Anim2DController> animList = new List<Anim2DController>();

        Anim2DState _currentState;

        public override Anim2DState currentState
        {
            get
            {
                // Follows the parts, so a part that went on to its stand-by state is reported.
                if (animList.Count > 0 && animList[0] != null)
                {
                    return animList[0].currentState;
                }
                return _currentState;
            }
            set { ChangeState(value); }
        }

        public override float displayAlpha
        {
            get { return base.displayAlpha; }
            set
            {
                base.displayAlpha = value;
                for (int i = 0; i < animList.Count; i++)
                {
                    if (animList[i] != null)
                    {
                        animList[i].displayAlpha = value;
                    }
                }
            }
        }

        public override void ChangeState(Anim2DState newState, bool isAutoStandBy = false)
        {
            _currentState = newState;
            for (int i = 0; i < animList.Count; i++)
            {
                if (animList[i] != null)
                {
                    animList[i].parent = this;
                    animList[i].ChangeState(newState, isAutoStandBy);
                }
            }
        }
    }
}
