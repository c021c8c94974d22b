/*
 * Effect whose only addition is a layer choice, Behind by default.
 */
using UnityEngine;

public class EffectPip : EffectBase 
{
    public enum PipEffectLayer
    {
        Behind,
        Front,
    };
	public PipEffectLayer Layer = PipEffectLayer.Behind;
	
}
