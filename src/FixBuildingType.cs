/// <summary>
/// Fixed building kinds use negative codes that count down from -1 to -18, each one below the
/// previous.
/// </summary>
public enum FixBuildingType
{
    Lottery = -1,
    Science = -2,
    MoneyBox = -3,
    Society = -4,
    Shop = -5,
    Ambulance = -6,
    MainLine = -7,
    Clerk = -8,
    DayLine = -9,
    Activity = -10,
    RecruitingRoom = -11,
    WeekMonth = -12,
    Gate = -13,
    Challenge = -14,
    EXPCenter = -15,
    MedicalMatch = -16,
    Tricky = -17,
    Cattle = -18,
}
