/// <summary>
/// Clerk whose isLocked setter stores the value through the base class, then always leaves
/// mood.locker true.
/// </summary>
public class ChopperInfo : ClerkInfo
{
    public ChopperInfo(JsonValue json) : base(json)
    {
    }

    public override bool isLocked
    {
        get
        {
            return base.isLocked;
        }
        set
        {
            base.isLocked = value;
            this.mood.locker = true;
        }
    }
}
