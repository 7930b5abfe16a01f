/*
 * Application exception used by BothwayDictionary for key errors; its Message puts a fixed banner
 * line and an error tag in front of the base message.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[Serializable]
public class ShockException : ApplicationException
{
    public ShockException() { }
    public ShockException(string message) : base(message) { }
    public ShockException(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Lets the exception be rebuilt from serialized data, as the Serializable attribute expects.
    /// </summary>
    protected ShockException(
    SerializationInfo info,
    StreamingContext context)
        : base(info, context) { }

    override public string Message
    {
        get
        {
            return "  ∑(っ °Д °;)っ 【ERROR】:\n" + base.Message;
        }
    }
}
