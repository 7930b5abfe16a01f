/// <summary>
/// On entry it creates the GameModuleLoadController, loads app shop prices and, on non-domestic
/// platforms only, updates the ad sort weights; it changes no login state itself.
/// </summary>
public class SyncConfigStateAction : StateAction
{
    private SocketNetCommand loadCommand_;

    public SyncConfigStateAction()
    {
    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] SyncConfig");

        GameModuleLoadController.Create();

        SyncData();
    }

    private void SyncData()
    {
        ShopManager.GetInstance().LoadAppShopPrice();

        if (!GamePlatform.GetInstance().IsDomesticPlayform())
        {
            AdsManager.GetInstance().UpdateSortWeight();
        }
    }
}
