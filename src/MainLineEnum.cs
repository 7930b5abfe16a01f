/// <summary>
/// Main line task ids outside MainLineKind; they take the ids MainLineKind leaves unused (19 to 21).
/// </summary>
public enum MainLineEnum
{
    RuneBook = 20, //使用符文
}
