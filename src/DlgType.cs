/// <summary>
/// Implicit values from zero; inserting a member renumbers the ones below it.
/// </summary>
public enum DlgType
{
    Confirm,
    ConfirmAndCancel,
    ConfirmAndClose,
    DiamondBuyItem, //钻石购物专属， 区分提示语
    ItemConfirm, //道具查看确认
    ADCheck, //广告查看
}
