// Stand-in for Unity's UnityEngine.Ray.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; directionValue = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + directionValue * distance; }
		public override string ToString() { return "Origin: " + origin + ", Dir: " + directionValue; }
	}
}
