public enum MedicalTaskStatus
{
	/// <summary>
	/// noStart is 0 and also the default for an unset status.
	/// </summary>
	noStart, //未开始
	start, //开始了
	compelete, //完成了
    giveUp,//放弃
}
