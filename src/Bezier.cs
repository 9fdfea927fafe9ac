using UnityEngine;

/// <summary>
/// Points on a Bezier curve in Bernstein form.
/// </summary>
public static class Bezier
{
	public static Vector3 GetPosition( Vector3[] points, float t )
	{
		return GetPosition( points, points.Length - 1, t );
	}

	/// <summary>
	/// Uses points[0..degree]; t is clamped to 0..1, so t = 0 gives the first point and t = 1 the
	/// last.
	/// </summary>
	public static Vector3 GetPosition( Vector3[] points, int degree, float t )
	{
		t = Mathf.Clamp01( t );

		Vector3 result = Vector3.zero;
		float coefficient = 1;

		for( int i = 0; i <= degree; i++ )
		{
			// The binomial C(degree, i), built from C(degree, i - 1).
			if( i > 0 )
			{
				coefficient = coefficient * ( degree - i + 1 ) / i;
			}

			result += points[i] * ( coefficient * Mathf.Pow( 1 - t, degree - i ) * Mathf.Pow( t, i ) );
		}

		return result;
	}
}
