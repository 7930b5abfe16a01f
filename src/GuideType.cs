/// <summary>
/// HardGuide is 0 and is also the default for an unset field.
/// </summary>
public enum GuideType
{
	HardGuide, //硬引导
	SoftGuide, //软引导
}
