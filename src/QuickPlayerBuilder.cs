/// <summary>
/// Builds a quick-login identity: the ID joins "quick_", the unique id and the assist id, and the
/// temporary name is "P00" followed by a file-time value.
/// </summary>
public class QuickPlayerBuilder
{
	private string id_;

	private string name_;

	private const string kLoginIDPrefix = "quick_";

	private const string kNamePrefix = "P00";

	public QuickPlayerBuilder()
	{
		this.id_ = kLoginIDPrefix + ApplicationManager.GetInstance().GetUniqueId() + ApplicationManager.GetInstance().GetAssistId();
		long fileTime = BJUtility.GetStandardFileTime();
		this.name_ = kNamePrefix + fileTime;
	}

	public string GetID()
	{
		return this.id_;
	}

	public string GetTempName()
	{
		return this.name_;
	}
}
