/*
 * Enumerates the kinds of log entry: patient death and departure, high and low greening and
 * warmth, scarce buildings, low cure rate, backward technology and a missing building.
 */
using UnityEngine;

public class LogInfo
{
    public enum Type
    {
        Die ,
        Leave ,
        GreeningMax , 
        GreeningMin ,
        WarmthMax ,
        WarmthMin ,
        BuildingScarce ,
        LowCureRate ,
        BackwardTechnology,
        WithoutSomeBuild , 
    }
}
