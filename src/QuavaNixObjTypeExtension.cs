/// <summary>
/// The object type's number, as prefab paths and server fields use it.
/// </summary>
public static class QuavaNixObjTypeExtension
{
    public static int GetInt(this QuavaNixObjType type)
    {
        return (int)type;
    }
}
