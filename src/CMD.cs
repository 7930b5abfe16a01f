/// <summary>
/// Five command kinds, numbered 0 to 4 by declaration order, with Other last.
/// </summary>
public enum CMD
{
	Click,
	Talk,
	HideNextBtn,
	Anim,
	Other
}
