/// <summary>
/// Society (guild) server commands, by the numbers in NetProtocol.
/// </summary>
public enum SocietyDefins
{
    getHotSocietyList = NetProtocol.SOCIETY_RECOMMEND, //社团推荐
    searchSocietyByName = NetProtocol.SOCIETY_SEEK, //社团查找
    cancelApply = NetProtocol.CANCEL_APPLY, //取消申请
    myApplyList = NetProtocol.LOOK_APPLY, //查看申请
    exitSociety = NetProtocol.SOCIETY_OUT, //主动退团
    getSocietyDetail = NetProtocol.LOAD_MEMBER_SCOCIETY, //加载情况
}
