/// <summary>
/// Base class for login states, entered, ticked every frame, then exited by LoginManager.
/// </summary>
public class StateAction
{
	public virtual void OnEnter()
	{
	}

	public void Update()
	{
		this.OnUpdate();
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnExit()
	{
	}
}
