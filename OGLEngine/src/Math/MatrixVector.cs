/*
 * Presents one row or one column of a Matrix4D as a VectorData, so vector code can read and write
 * matrix elements by component, with X to W mapped to element positions 0 to 3 of that line.
 */
using System;

namespace OGLEngine.Math {
	internal class MatrixVector : VectorData {
		private readonly bool isRow;
		private readonly int index;

		private Matrix4D matrix;

		/// <summary>
		/// With isRow the index picks the row and element the column; otherwise the roles swap, so
		/// a column view with index 2 reads element 1 from matrix[1, 2].
		/// </summary>
		private float GetMatrixElement(int element) {
			return isRow ? matrix[index, element] : matrix[element, index];
		}

		private void SetMatrixElement(int element, float value) {
			if (isRow)
				matrix[index, element] = value;
			else
				matrix[element, index] = value;
		}

		internal MatrixVector(Matrix4D matrix, bool isRow, int index) {
			this.matrix = matrix;
			this.isRow = isRow;
			this.index = index;
		}

		internal override float X { get { return GetMatrixElement(0); } set { SetMatrixElement(0, value); } }
		internal override float Y { get { return GetMatrixElement(1); } set { SetMatrixElement(1, value); } }
		internal override float Z { get { return GetMatrixElement(2); } set { SetMatrixElement(2, value); } }
		internal override float W { get { return GetMatrixElement(3); } set { SetMatrixElement(3, value); } }
	}
}
