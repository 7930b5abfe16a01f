/// <summary>
/// Daily categories use codes 0 to 3, with total as the default 0.
/// </summary>
public enum DailyType
{
  total  = 0,
  money = 1,
  visitor = 2,
  cure = 3
}
