// Stands in for the Vectrosity plug-in's VectorLine: the line's points are kept (MakeCircle fills them),
// nothing is drawn.
using System;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		private Vector3[] m_points;
		private bool m_active = true;

		// A discrete line: each pair of points is one segment. Name, color, material and width only matter to drawing.
		public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
		{
			m_points = points;
		}

		public bool active
		{
			get { return m_active; }
			set { m_active = value; }
		}

		// A circle of `segments` segments around origin, in the plane facing upVector.
		public void MakeCircle(Vector3 origin, Vector3 upVector, float radius, int segments)
		{
			if (m_points.Length < segments * 2)
			{
				Debug.LogError("VectorLine.MakeCircle: the length of the array for discrete lines needs to be at least " + segments * 2 + " for " + segments + " segments");
				return;
			}
			// n: the plane's normal; u, v: two unit vectors across the plane
			double nx = upVector.x, ny = upVector.y, nz = upVector.z;
			double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
			if (length == 0)
			{
				nx = 0; ny = 1; nz = 0;
			}
			else
			{
				nx /= length; ny /= length; nz /= length;
			}
			// u = n x (an axis not along n)
			double ax = Math.Abs(nx) < 0.9 ? 1 : 0, ay = Math.Abs(nx) < 0.9 ? 0 : 1;
			double ux = -nz * ay, uy = nz * ax, uz = nx * ay - ny * ax;
			double ulength = Math.Sqrt(ux * ux + uy * uy + uz * uz);
			ux /= ulength; uy /= ulength; uz /= ulength;
			double vx = ny * uz - nz * uy, vy = nz * ux - nx * uz, vz = nx * uy - ny * ux;
			for (int i = 0; i < segments; i++)
			{
				m_points[i * 2] = PointOnCircle(origin, radius, i, segments, ux, uy, uz, vx, vy, vz);
				m_points[i * 2 + 1] = PointOnCircle(origin, radius, i + 1, segments, ux, uy, uz, vx, vy, vz);
			}
		}

		private static Vector3 PointOnCircle(Vector3 origin, float radius, int i, int segments, double ux, double uy, double uz, double vx, double vy, double vz)
		{
			double angle = 2 * Math.PI * i / segments;
			double s = Math.Sin(angle) * radius, c = Math.Cos(angle) * radius;
			return new Vector3(origin.x + (float)(s * ux + c * vx), origin.y + (float)(s * uy + c * vy), origin.z + (float)(s * uz + c * vz));
		}

		// Drawing is not done by the stand-in.
		public void Draw3D()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}
	}
}
