// Stands in for the Vectrosity plug-in's VectorLine: a line renderer's stand-in, nothing is drawn.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		// A discrete line: each pair of points is one segment. Name, color, material and width only matter to drawing.
		public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
		{
		}

		public bool active
		{
			set { }
		}

		// A circle of `segments` segments around origin, in the plane facing upVector.
		public void MakeCircle(Vector3 origin, Vector3 upVector, float radius, int segments)
		{
		}

		public void Draw3D()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}
	}
}
