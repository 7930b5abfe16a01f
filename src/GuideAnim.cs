/// <summary>
/// Implicit values from zero; append new members to keep existing values.
/// </summary>
public enum GuideAnim
{
	CreateReception, //创建前台
	CreateWorker, //创建医生
	CreateRoom //创建科室
}
