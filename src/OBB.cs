using UnityEngine;

/// <summary>
/// An oriented box in the XZ plane given by its four corners in order. Two boxes overlap unless
/// some edge normal of either separates their projections (separating axis test).
/// </summary>
public class OBB
{
	private Vector2[] _vertices = new Vector2[4];

	public void setVertex(int index, Vector2 vertex)
	{
		_vertices[index] = vertex;
	}

	public bool isCollidWithOBB(OBB other)
	{
		return !Separated(this, other) && !Separated(other, this);
	}

	private static bool Separated(OBB a, OBB b)
	{
		for (int i = 0; i < 4; i++)
		{
			Vector2 edge = a._vertices[(i + 1) % 4] - a._vertices[i];
			Vector2 axis = new Vector2(-edge.y, edge.x);
			float minA, maxA, minB, maxB;
			a.Project(axis, out minA, out maxA);
			b.Project(axis, out minB, out maxB);
			if (maxA < minB || maxB < minA)
			{
				return true;
			}
		}
		return false;
	}

	private void Project(Vector2 axis, out float min, out float max)
	{
		min = max = Vector2.Dot(_vertices[0], axis);
		for (int i = 1; i < 4; i++)
		{
			float d = Vector2.Dot(_vertices[i], axis);
			min = Mathf.Min(min, d);
			max = Mathf.Max(max, d);
		}
	}
}
