// Stand-in for Unity's UnityEngine.Vector4.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector4
	{
		public float x, y, z;
	}
}
