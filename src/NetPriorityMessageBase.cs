/*
 * Marker type: NetworkMessageController runs messages of this type immediately instead of queuing
 * them.
 */
using System;

[Serializable]
public class NetPriorityMessageBase : NetMessageBase
{
    public NetPriorityMessageBase() : base() { }    
}
