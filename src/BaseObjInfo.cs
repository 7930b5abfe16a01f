/*
 * Per-object state machine: subclasses register one StateAction per state in StateActionInit,
 * UpdateState moves between them, and Update forwards each frame to the current state's OnUpdate.
 */
using System.Collections.Generic;

/// <summary>
/// State machine base: every state set through UpdateState must have a StateAction registered,
/// except None.
/// </summary>
public abstract class BaseObjInfo
{
    protected Dictionary<QuavaNixObjState, StateAction> stateAction = new Dictionary<QuavaNixObjState, StateAction>(new FastEnumIntEqualityComparer<QuavaNixObjState>());

    public bool banStateChange = false;

    public QuavaNixObjState currentState { get; private set; }
    public QuavaNixObjState lastState { get; private set; }
    public QuavaNixObjState nextState { get; private set; }

    public void UpdateState(QuavaNixObjState newState)
    {
        // While banStateChange is set every request is ignored, including None.
        if (banStateChange)
        {
            return;
        }

        //如果新的状态是空，直接赋值
        if (newState == QuavaNixObjState.None)
        {
            // Moving to None runs the old state's OnExit but no OnEnter, so Update then does
            // nothing.
            nextState = newState;

            if (stateAction.ContainsKey(currentState))
            {
                stateAction[currentState].OnExit();
            }

            lastState = currentState;
            currentState = newState;
        }
        else if (stateAction.ContainsKey(newState))
        {
            // nextState is set before OnExit, so the exiting state can see the target; requesting
            // the current state again exits and re-enters it.
            nextState = newState;
            if (stateAction.ContainsKey(currentState))
            {
                stateAction[currentState].OnExit();
            }

            lastState = currentState;
            currentState = newState;

            // OnEnter runs after currentState changes, so it already sees the new state.
            stateAction[newState].OnEnter();
        }
    }

    public virtual void Update()
    {
        if (currentState != QuavaNixObjState.None)
        {
            stateAction[currentState].OnUpdate();
        }
    }

    public abstract void StateActionInit();
}
