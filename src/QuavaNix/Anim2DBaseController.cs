/*
 * Abstract base for 2D animation controllers: subclasses supply the current state and ChangeState,
 * and may override displayAlpha, which here only stores its value.
 */
using UnityEngine;

namespace QuavaNix
{
	public abstract class Anim2DBaseController : MonoBehaviour
	{
		private float _displayAlpha = 1f;
		public virtual float displayAlpha
		{
			get
			{
				return _displayAlpha;
			}
			set
			{
				_displayAlpha = value;
			}
		}

		public Anim2DBaseController parent;

		public abstract Anim2DState currentState{ get; set; }

		public abstract void ChangeState(Anim2DState newState, bool isAutoStandBy = false);
	}
}   
