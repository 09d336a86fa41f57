using UnityEngine;
using System;

/// <summary>
/// Y is a function of x only. Nodes must be sorted by ascending x, and Length is the last node's x,
/// not the arc length.
/// </summary>
public class Spline : MonoBehaviour
{
	[Serializable]
	public class Node
	{
		public Vector2 pos;
		public bool autoTangent;
		public float leftTangent;
		public float rightTangent;
	}


	#region Serialized Data
	[SerializeField] private Node[]	m_nodes;
	[SerializeField] private bool	m_updateCollision = true;
	[SerializeField] private float	m_collisionSegmentWidth = 1f;
	#endregion

	#region Public Properties
	public float Length
	{
		/// <summary>
		/// Gets the length of the spline.
		/// </summary>
		get
		{
			// Last node's position in X will be the last length value.
			return m_nodes.Length > 0 ? m_nodes[m_nodes.Length - 1].pos.x : 0;
		}
	}

	public Node[] Nodes
	{
		/// <summary>
		/// Gets the nodes used to define this spline.
		/// </summary>
		get { return m_nodes; }
	}
	#endregion


	/// <summary>
	/// Gets the world position of a point along this spline.
	/// </summary>
	/// <param name="x">The x value (horizontal position).</param>
	public Vector3 GetWorldPos(float x)
	{
		return transform.TransformPoint(GetLocalPos(x));
	}

	/// <summary>
	/// Gets the local position of a point along this spline.
	/// </summary>
	/// <param name="x">The x value (horizontal position).</param>
	public Vector3 GetLocalPos(float x)
	{
		return new Vector3(x, EvaluateSpline(x), 0f);
	}

	#region Private Methods
	/// <summary>
	/// Calculates the y position on the spline for a given x position.
	/// </summary>
	private float EvaluateSpline(float x)
	{
		if(m_nodes.Length == 0)
			return 0;

		// Handle positions off the left side of the spline (negative x.)
		if(x <= m_nodes[0].pos.x)
			return m_nodes[0].pos.y;

		// Find the current node.
		int nodeIndex = 0;
		// Linear scan that stops at the first node strictly right of x. A point exactly on a node
		// uses the segment that starts at that node.
		while(nodeIndex < m_nodes.Length && x >= m_nodes[nodeIndex].pos.x)
		{
			++nodeIndex;
		}

		// If we're past the last node's position, just evaluate flat.
		if(nodeIndex >= m_nodes.Length)
			return m_nodes[m_nodes.Length-1].pos.y;

		// Calculate the value.
		Node n0 = m_nodes[nodeIndex-1];
		Node n1 = m_nodes[nodeIndex];
		float ratio = (x - n0.pos.x) / (n1.pos.x - n0.pos.x);

		float length = n1.pos.x - n0.pos.x;
		// A manual tangent is tan(angle) scaled by the segment width. For example, 45° on a
		// segment of width 10 gives a slope term of 10. Angles near ±90° blow up because cos
		// approaches 0.
		float n0TanY = n0.autoTangent ? (n1.pos.y - n0.pos.y) : length / Mathf.Cos(n0.rightTangent * Mathf.Deg2Rad) * Mathf.Sin(n0.rightTangent * Mathf.Deg2Rad);
		float n1TanY = n1.autoTangent ? (n1.pos.y - n0.pos.y) : length / Mathf.Cos(n1.leftTangent * Mathf.Deg2Rad) * Mathf.Sin(n1.leftTangent * Mathf.Deg2Rad);

		return InterpolateSpline(n0.pos.y, n0TanY, n1.pos.y, n1TanY, ratio);
	}

	/// <summary>
	/// Interpolates a hermite spline.
	/// <para>From: http://unity3d.com/support/documentation/Manual/Hermite%20Splines.html .</para>
	/// </summary>
	private float InterpolateSpline(float p1, float t1, float p2, float t2, float ratio)
	{
		float s2 = ratio*ratio;
		float s3 = s2*ratio;

		// Hermite basis: ratio 0 gives exactly p1 and ratio 1 gives exactly p2, so the curve
		// passes through every node.
		float h1 = 2f*s3 - 3f*s2 + 1f;
		float h2 = -2f*s3 + 3f*s2;
		float h3 = s3 - 2f*s2 + ratio;
		float h4 = s3 - s2;

		return h1 * p1 + h2 * p2 + h3 * t1 + h4 * t2;
	}
	#endregion
}
