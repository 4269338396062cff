using UnityEngine;

/// <summary>
/// Finds a path to a destination: straight when no wall (layer 9) is on the line, else the shortest
/// chain of "NavNode" objects joined by clear lines. A waypoint counts as reached within half a unit
/// on the level.
/// </summary>
[System.Serializable]
public class charNav : MonoBehaviour
{
	public bool navDone;
	public Vector3[] path;
	public int pathIndex;

	public void setDestination(Vector3 destination)
	{
		navDone = false;
		pathIndex = 0;
		path = new Vector3[] {destination};

		if (!Physics.Linecast(transform.position, destination, 1 << 9))
			return;

		// Shortest chain by Dijkstra: point 0 is here, point 1 the destination, the rest the nodes.
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("NavNode");
		int count = nodes.Length + 2;
		Vector3[] points = new Vector3[count];
		float[] distance = new float[count];
		int[] previous = new int[count];
		bool[] settled = new bool[count];

		points[0] = transform.position;
		points[1] = destination;
		for (int i = 2; i < count; i++)
		{
			points[i] = nodes[i-2].transform.position;
			distance[i] = float.MaxValue;
		}
		distance[1] = float.MaxValue;

		int current = 0;
		while (current != 1)
		{
			settled[current] = true;
			for (int i = 1; i < count; i++)
			{
				float through = distance[current] + (points[i] - points[current]).magnitude;
				if (!settled[i] && through < distance[i] && !Physics.Linecast(points[current], points[i], 1 << 9))
				{
					distance[i] = through;
					previous[i] = current;
				}
			}

			current = -1;
			for (int i = 1; i < count; i++)
			{
				if (!settled[i] && distance[i] < float.MaxValue && (current == -1 || distance[i] < distance[current]))
					current = i;
			}

			// No chain reaches the destination: keep the straight line.
			if (current == -1)
				return;
		}

		int steps = 0;
		for (int i = 1; i != 0; i = previous[i])
			steps++;

		path = new Vector3[steps];
		for (int i = 1; i != 0; i = previous[i])
			path[--steps] = points[i];
	}

	/// <summary>
	/// The current waypoint. Reaching it moves on to the next; reaching the last sets navDone.
	/// </summary>
	public Vector3 getNextNavDest()
	{
		Vector3 offset = path[pathIndex] - transform.position;
		offset.y = 0;

		if (offset.magnitude < 0.5f)
		{
			if (pathIndex == path.Length - 1)
				navDone = true;
			else
				pathIndex++;
		}

		return path[pathIndex];
	}

	public void Main() {}
}
