/*
 * Value struct holding two patient flags and a level, which default to false, false and 0.
 */
using UnityEngine;

public struct IsOtherPatient
{
    public bool emergency;//急救
    public bool medical;//治疗
    public int level;
}
