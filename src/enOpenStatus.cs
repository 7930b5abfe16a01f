namespace SmileUtil
{
    /// <summary>
    /// Medical ship opening status: 1 within the first day, 2 open, 3 closed.
    /// </summary>
    public enum enOpenStatus
    {
        firstDayCurrentTime = 1, //首日开放时间内
        currentTime = 2, //开放中
        closeTime = 3, //关闭中
    }
}
