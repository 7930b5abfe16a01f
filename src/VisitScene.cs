/*
 * Scene named VisitScene that starts a friend visit during preload, using the data given at
 * construction, and stops the visit before unloading.
 */
using QuavaNix;
using UnityEngine;

public class VisitScene : HTScene
{
    private JsonValue _friendData;
    public VisitScene(JsonValue json)
    {
        _friendData = json;
    }

    public override void Init()
    {
        base.Init("VisitScene", true);
    }

    public override void OnPreLoad()
    {
        FriendManager.instance.StartVisit(_friendData);
    }

    public override void OnPreUnLoad(HTScene scene)
    {
        FriendManager.instance.StopVisit();
    }
}
