using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks its object along a path of hex nodes, from the first node to the last, at MovementSpeed
/// world units a second, and reports Finished on arrival. Setting a path (or ChangePath while
/// moving) starts the walk on that path from its first node.
/// </summary>
public class Move : MonoBehaviour
{
	public float MovementSpeed = 1f;

	public event Action<Move> Finished;

	private List<AStarNode> _path;
	private int _nextNodeIndex;

	#region Properties

	public List<AStarNode> Path
	{
		get { return _path; }
		set
		{
			_path = value;
			_nextNodeIndex = 0;
		}
	}

	#endregion

	#region Public Methods

	public void ChangePath(List<AStarNode> path)
	{
		Path = path;
	}

	#endregion

	#region MonoBehaviour functions

	private void Update()
	{
		if (_path == null)
		{
			return;
		}

		// The step is spent across as many nodes as it reaches this frame.
		float step = MovementSpeed * Time.deltaTime;
		while (_nextNodeIndex < _path.Count)
		{
			Vector3 target = _path[_nextNodeIndex].transform.position;
			Vector3 toTarget = target - transform.position;
			float distance = toTarget.magnitude;
			if (distance > step)
			{
				transform.position += toTarget * (step / distance);
				return;
			}

			transform.position = target;
			step -= distance;
			_nextNodeIndex++;
		}

		_path = null;
		if (Finished != null)
		{
			Finished(this);
		}
	}

	#endregion
}
