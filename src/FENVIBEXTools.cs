using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts: NGUI tween starts and waits, component and
/// collection helpers (several also usable as extension methods), parenting, and XML and enum
/// parsing.
/// </summary>
public static class FENVIBEXTools
{
	#region Tweens

	public static void StartTween(TweenPosition tween, Vector3 from, Vector3 to)
	{
		tween.from = from;
		tween.to = to;
		ResetPlayForward(tween);
	}

	public static void StartTween(TweenScale tween, Vector3 from, Vector3 to)
	{
		tween.from = from;
		tween.to = to;
		ResetPlayForward(tween);
	}

	public static void StartTween(TweenScale tween, Vector3 from, Vector3 to, float duration)
	{
		tween.duration = duration;
		StartTween(tween, from, to);
	}

	public static void StartTween(TweenRotation tween, Vector3 from, Vector3 to)
	{
		tween.from = from;
		tween.to = to;
		ResetPlayForward(tween);
	}

	public static void StartTween(TweenTransform tween, Transform from, Transform to)
	{
		tween.from = from;
		tween.to = to;
		ResetPlayForward(tween);
	}

	/// <summary>
	/// Plays the tween from 'from' to 'to' over the duration and ends when it has arrived.
	/// </summary>
	public static IEnumerator CoroutineStartTween(TweenPosition tween, Vector3 from, Vector3 to, float duration)
	{
		tween.duration = duration;
		StartTween(tween, from, to);
		return CoroutineWaitForward(tween);
	}

	public static IEnumerator CoroutineStartTween(TweenScale tween, Vector3 from, Vector3 to, float duration)
	{
		StartTween(tween, from, to, duration);
		return CoroutineWaitForward(tween);
	}

	/// <summary>
	/// Plays forward from wherever the tween stands and ends when it reaches its end.
	/// </summary>
	public static IEnumerator CoroutinePlayForward(this UITweener tween)
	{
		tween.PlayForward();
		return CoroutineWaitForward(tween);
	}

	/// <summary>
	/// Plays back from wherever the tween stands and ends when it reaches its start.
	/// </summary>
	public static IEnumerator CoroutinePlayReverse(this UITweener tween)
	{
		tween.PlayReverse();
		return CoroutineWaitReverse(tween);
	}

	/// <summary>
	/// Starts the tween over from its beginning, playing forward.
	/// </summary>
	public static void ResetPlayForward(this UITweener tween)
	{
		tween.tweenFactor = 0f;
		tween.PlayForward();
	}

	/// <summary>
	/// Starts the tween over from its end, playing back.
	/// </summary>
	public static void ResetPlayReverse(this UITweener tween)
	{
		tween.tweenFactor = 1f;
		tween.PlayReverse();
	}

	// A tween that gets turned off before it arrives also ends the wait.
	private static IEnumerator CoroutineWaitForward(UITweener tween)
	{
		while (tween.enabled && tween.tweenFactor < 1f)
		{
			yield return null;
		}
	}

	private static IEnumerator CoroutineWaitReverse(UITweener tween)
	{
		while (tween.enabled && tween.tweenFactor > 0f)
		{
			yield return null;
		}
	}

	#endregion

	#region Components and Objects

	public static bool HasComponent<T>(this Component component) where T : Component
	{
		return component.GetComponent<T>() != null;
	}

	/// <summary>
	/// The interface is implemented by a component; this gives that component.
	/// </summary>
	public static T GetMonobehaviourFromInterface<T>(object interfaceObject) where T : MonoBehaviour
	{
		return interfaceObject as T;
	}

	/// <summary>
	/// Makes child a child of parent, at parent's origin with no rotation or scale of its own.
	/// </summary>
	public static void ParentObject(GameObject parent, GameObject child)
	{
		ParentObject(parent, child, Vector3.zero, Quaternion.identity, Vector3.one);
	}

	public static void ParentObject(GameObject parent, GameObject child, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		Transform childTransform = child.transform;
		childTransform.parent = parent.transform;
		childTransform.localPosition = localPosition;
		childTransform.localRotation = localRotation;
		childTransform.localScale = localScale;
	}

	#endregion

	#region Collections

	/// <summary>
	/// Adds the item unless the collection already holds it.
	/// </summary>
	public static void AddUniqueItem<T>(this ICollection<T> collection, T item)
	{
		if (!collection.Contains(item))
		{
			collection.Add(item);
		}
	}

	/// <summary>
	/// Adds every item; a null range adds nothing.
	/// </summary>
	public static void AddRangeSafe<T>(this ICollection<T> collection, IEnumerable<T> items)
	{
		if (items == null)
		{
			return;
		}

		foreach (T item in items)
		{
			collection.Add(item);
		}
	}

	/// <summary>
	/// A random element picked with the engine's random numbers, for choices that stay on this
	/// machine; default (null) for an empty collection.
	/// </summary>
	public static T GetRandomElement<T>(this IEnumerable<T> collection)
	{
		int count = collection.Count();
		if (count == 0)
		{
			return default(T);
		}
		return collection.ElementAt(UnityEngine.Random.Range(0, count));
	}

	/// <summary>
	/// A random element picked with FENVIBEXRandom, so both peers of a network game pick the same;
	/// default (null) for an empty collection.
	/// </summary>
	public static T GetRandomElementFENVIBEX<T>(this IEnumerable<T> collection)
	{
		int count = collection.Count();
		if (count == 0)
		{
			return default(T);
		}
		return collection.ElementAt(FENVIBEXRandom.Random(0, count));
	}

	#endregion

	#region Parsing

	/// <summary>
	/// Parses the element's text as an integer. When the element is missing or its text is not a
	/// number, value is defaultValue and the result is false.
	/// </summary>
	public static bool TryParseInt(XElement element, out int value, int defaultValue = 0)
	{
		if (element != null && int.TryParse(element.Value, out value))
		{
			return true;
		}
		value = defaultValue;
		return false;
	}

	/// <summary>
	/// The enum member named by the text, matched without regard to case.
	/// </summary>
	public static T ParseEnumFromString<T>(string text) where T : struct
	{
		return (T)Enum.Parse(typeof(T), text, true);
	}

	/// <summary>
	/// Loads the XML text asset at the Resources path and gives its root element; null when there
	/// is no such asset.
	/// </summary>
	public static XElement GetXElementFromAsset(string resourcePath)
	{
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		if (asset == null)
		{
			return null;
		}
		return XElement.Parse(asset.text);
	}

	#endregion
}
