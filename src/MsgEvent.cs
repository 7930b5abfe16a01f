/*
 * Event-name strings for message-center events; the department and science names come from MsgType
 * values, so they equal those enum names.
 */
using UnityEngine;

public class MsgEvent
{
    public static string NoDepartment { get { return MsgType.no_depatment.ToString(); } }
    public static string NoScience { get { return MsgType.no_science.ToString(); } }
    public static string LetterOfThans = "letter_of_thans";
    public static string Resignaction = "resignacion";
    public static string SpecialPatient = "special_patient";
    public static string ThiefAttack = "thief_attack";
}
