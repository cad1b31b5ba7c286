/*
 * Builds a flat unit disc in the X/Z plane at Y = 0 as a triangle fan around vertex 0, with upward
 * normals and texture coordinates mapped from -1..1 to 0..1.
 */
using System;
using OGLEngine.Mesh;

namespace OGLEngine.Mesh {
	public class Circle : MeshData {
		public Circle(int subdivisions, bool frontAndBack = true) {
			// Needs at least three subdivisions; with 4 the vertices are (0,0,-1), (1,0,0),
			// (0,0,1) and (-1,0,0), and the indices are 0,2,1 and 0,3,2.
			int indicesCount = (subdivisions - 2) * 3;
			Indices = new uint[indicesCount];
			Positions = new float[subdivisions, 3];
			Normals = new float[subdivisions, 3];
			TexCoords = new float[subdivisions, 2];
			CullFacing = !frontAndBack;

			for (int i = 0; i < subdivisions - 2; i++) {
				int j = i * 3;
				Indices[j] = 0;
				Indices[j + 1] = (uint)(i + 2);
				Indices[j + 2] = (uint)(i + 1);
			}

			for (int i = 0; i < subdivisions; i++) {
				double angle = (2.0 * System.Math.PI * i) / subdivisions;
				float x = (float)System.Math.Sin(angle);
				float y = -(float)System.Math.Cos(angle);
				Positions[i, 0] = x;
				Positions[i, 1] = 0f;
				Positions[i, 2] = y;
				Normals[i, 0] = 0f;
				Normals[i, 1] = 1f;
				Normals[i, 2] = 0f;
				TexCoords[i, 0] = (x + 1f) / 2f;
				TexCoords[i, 1] = (y + 1f) / 2f;
			}
		}
	}
}
