/*
 * Splits a simple polygon into triangles by ear clipping and returns index triples into the input
 * points. Triangulate first orders the vertices counterclockwise by signed area. It then
 * repeatedly cuts off a convex corner whose triangle holds no other remaining vertex, using Snip
 * and InsideTriangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Triangulator
{
	private List<Vector2> m_points = new List<Vector2>();
	
	public Triangulator (Vector2[] points)
	{
		m_points = new List<Vector2>(points);
	}
	
	public int[] Triangulate()
	{
		List<int> indices = new List<int>();
		
		int n = m_points.Count;
		if (n < 3)
			return indices.ToArray();
		
		int[] V = new int[n];
		if (Area() > 0) {
			for (int v = 0; v < n; v++)
				V[v] = v;
		}
		else {
			for (int v = 0; v < n; v++)
				V[v] = (n - 1) - v;
		}
		
		int nv = n;
		
		// After 2·nv tries without finding an ear, it gives up and returns the triangles found so
		// far, unreversed, so the loop cannot run forever.
		int count = 2 * nv;
		int v2 = 0;
		
		for (int m = nv - 1; nv > 2;)
		{
			if ((count--) <= 0)
				return indices.ToArray();
			
			int u = m;
			if (nv <= u)
				u = 0;
			
			m = u + 1;
			if (nv <= m)
				m = 0;
			
			int w = m + 1;
			if (nv <= w)
				w = 0;
			if (Snip(u, m, w, nv, V))
			{	
				int a = V[u];
				int b = V[m];
				int c = V[w];
				indices.Add(a);
				indices.Add(b);
				indices.Add(c);
				v2++;
				int s = m;
				// Removes the clipped corner from V by shifting later entries down, and the try
				// budget resets.
				for (int t = m + 1; t < nv; t++)
				{
					V[s] = V[t];
					s++;
				}
				
				nv--;
				
				count = 2 * nv;
			}
		}
		
		// Reversing the list flips each triangle's winding from counterclockwise to clockwise.
		indices.Reverse();
		return indices.ToArray();
	}
	
	private float Area ()
	{
		int n = m_points.Count;
		
		float A = 0.0f;
		
		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			Vector2 pval = m_points[p];
			Vector2 qval = m_points[q];
			A += pval.x * qval.y - qval.x * pval.y;
		}
		
		return (A * 0.5f);
	}
	
	private bool Snip (int u, int v, int w, int n, int[] V)
	{
		int p;
		
		Vector2 A = m_points[V[u]];
		Vector2 B = m_points[V[v]];
		Vector2 C = m_points[V[w]];
		
		// A cross product under float.Epsilon means a reflex or collinear corner, which cannot be
		// an ear.
		if (float.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
			return false;
		
		for (p = 0; p < n; p++)
		{
			if ((p == u) || (p == v) || (p == w))
				continue;
			
			Vector2 P = m_points[V[p]];
			
			if (InsideTriangle(A, B, C, P))
				return false;
		}
		
		return true;
	}
	
	private bool InsideTriangle (Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float adxC = C.x - B.x;
		float adyC = C.y - B.y;
		float adxA = A.x - C.x;
		float adyA = A.y - C.y;
		float adxB = B.x - A.x;
		float adyB = B.y - A.y;

		float apdx = P.x - A.x;
		float apdy = P.y - A.y;
		float bpdx = P.x - B.x;
		float bpdy = P.y - B.y;
		float cpdx = P.x - C.x;
		float cpdy = P.y - C.y;
		
		float cCROSSap, bCROSScp, aCROSSbp;
		
		aCROSSbp = adxB * apdy - adyB * apdx;
		cCROSSap = adxC * bpdy - adyC * bpdx;
		bCROSScp = adxA * cpdy - adyA * cpdx;
		
		// A point lying on an edge counts as inside.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
