/// <summary>
/// Medical ship task config types (MedicakShipConfig.mType). Treat (1) and calm (5) are the types
/// shown with the patient sprite named by mSubType, as MedicalShipManager.GetTaskSpriteName does;
/// make additive (3) is the type with a text per subtype.
/// </summary>
public enum E_MEDICAL_TASK_TYPE
{
    E_MEDICAL_TASK_TYPE_TREAT = 1,
    E_MEDICAL_TASK_TYPE_RANDOM = 2,
    E_MEDICAL_TASK_TYPE_MAKE_ADDITIVE = 3,
    E_MEDICAL_TASK_TYPE_DIAGNOSOT = 4,
    E_MEDICAL_TASK_TYPE_CALM = 5,
    E_MEDICAL_TASK_TYPE_QUICK_TOOK = 6,
    E_MEDICAL_TASK_TYPE_PERFECT_DIAGNOSOT = 7,
    E_MEDICAL_TASK_TYPE_RESEARCH = 8,
    E_MEDICAL_TASK_TYPE_TIME_CUT_DOWN = 9,
    E_MEDICAL_TASK_TYPE_SPEED_MAKE = 10,
}
