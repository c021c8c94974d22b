// Stand-in for the NGUI user-interface plug-in: its maths helpers.
using UnityEngine;

/// <summary>
/// Maths helpers for the user interface.
/// </summary>
public static class NGUIMath
{
	/// <summary>
	/// Lets a velocity die away exponentially at the given strength over deltaTime seconds, and
	/// returns the distance it carries an object over that time.
	/// </summary>
	public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		float remaining = (float)System.Math.Exp(-strength * deltaTime);
		float travelled = (1f - remaining) / strength;
		Vector2 distance = velocity * travelled;
		velocity = velocity * remaining;
		return distance;
	}
}
