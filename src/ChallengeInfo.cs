/// <summary>
/// One patient type of the running challenge: how many come in total and how many are still to come.
/// </summary>
public class ChallengeInfo
{
    public int patientId { get; private set; }
    public int totalCount { get; private set; }
    public int restCount { get; set; }

    public ChallengeInfo(int patientId, int count)
    {
        this.patientId = patientId;
        totalCount = count;
        restCount = count;
    }

    public void addTotalCount(int count)
    {
        totalCount += count;
        restCount += count;
    }
}
