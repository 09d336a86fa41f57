using UnityEngine;

/// <summary>
/// 2D geometry in the x-y plane; rotations are degrees about z, counter-clockwise.
/// </summary>
public static class GeometryUtils
{
	/// <summary>
	/// The rotation that turns the x axis onto direction.
	/// </summary>
	public static float RotationFromRight(Vector2 direction)
	{
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The rotation that turns the y axis onto up.
	/// </summary>
	public static float RotationFromUp(Vector2 up)
	{
		return Mathf.Atan2(-up.x, up.y) * Mathf.Rad2Deg;
	}

	public static Quaternion QuaternionFromUp(Vector2 up)
	{
		return Quaternion.Euler(0f, 0f, RotationFromUp(up));
	}

	/// <summary>
	/// The vector turned a quarter turn clockwise: an up normal gives the rightward tangent.
	/// </summary>
	public static Vector2 RotateRight(this Vector2 v)
	{
		return new Vector2(v.y, -v.x);
	}

	/// <summary>
	/// The unit normal on the left of the line from a to b: up for a line running right.
	/// </summary>
	public static void CalculateNormal(Vector2 a, Vector2 b, out Vector2 normal)
	{
		Vector2 dir = (b - a).normalized;
		normal = new Vector2(-dir.y, dir.x);
	}

	public static void CalculateNormal(Vector3 a, Vector3 b, out Vector3 normal)
	{
		Vector2 normal2D;
		CalculateNormal((Vector2)a, (Vector2)b, out normal2D);
		normal = normal2D;
	}

	/// <summary>
	/// An angle brought into -180 to 180.
	/// </summary>
	public static float NormaliseAngle180(float angle)
	{
		angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
		return angle;
	}

	/// <summary>
	/// The signed angle in degrees from dirA to dirB about axis, measured in the plane
	/// perpendicular to the axis.
	/// </summary>
	public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
	{
		dirA = dirA - Vector3.Project(dirA, axis);
		dirB = dirB - Vector3.Project(dirB, axis);
		float angle = Vector3.Angle(dirA, dirB);
		return Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0f ? -angle : angle;
	}

	/// <summary>
	/// Where segment a1-a2 crosses segment b1-b2 in x-y; the intersection's z is kept. False when
	/// the segments are parallel or do not meet.
	/// </summary>
	public static bool LineLineIntersection2D(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, ref Vector3 intersection)
	{
		Vector2 r = a2 - a1;
		Vector2 s = b2 - b1;
		float denominator = r.x * s.y - r.y * s.x;
		if (Mathf.Approximately(denominator, 0f))
		{
			return false;
		}

		Vector2 d = b1 - a1;
		float t = (d.x * s.y - d.y * s.x) / denominator;
		float u = (d.x * r.y - d.y * r.x) / denominator;
		if (t < 0f || t > 1f || u < 0f || u > 1f)
		{
			return false;
		}

		intersection.x = a1.x + r.x * t;
		intersection.y = a1.y + r.y * t;
		return true;
	}
}
