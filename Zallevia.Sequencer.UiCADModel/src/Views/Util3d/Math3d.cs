/*
 * Static helpers that move matrices between OGLEngine and OpenTK types and turn a screen point
 * into a world-space pick ray through an inverted view-projection matrix.
 */
using System;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace Zallevia.Sequencer.UiCADModel.Views.Util3d
{
    public class Math3d
    {
        public static OGLEngine.Math.Matrix4D ConvertMatrixFromArray(float[] matrixIn)
        {
            return new OGLEngine.Math.Matrix4D(matrixIn);
        }

        /// <summary>
        /// Copies element by element with the same indices, so no transposition happens between the
        /// two libraries.
        /// </summary>
        public static Matrix4d ConvertMatrix(OGLEngine.Math.Matrix4D matrixIn)
        {
            Matrix4d matrix = new Matrix4d(
                   matrixIn.M11, matrixIn.M12, matrixIn.M13, matrixIn.M14,
                   matrixIn.M21, matrixIn.M22, matrixIn.M23, matrixIn.M24,
                   matrixIn.M31, matrixIn.M32, matrixIn.M33, matrixIn.M34,
                   matrixIn.M41, matrixIn.M42, matrixIn.M43, matrixIn.M44);

            return matrix;
        }
   
        public static Vector3d UnProject(Vector3d screen, double viewportX, double viewportY, double viewportWidth, double viewportHeight, Matrix4d projectionViewModelMatrix)
        {
            int[] viewport = new int[4];
            // Reads the current GL viewport, so a GL context must be current.
            GL.GetInteger(GetPName.Viewport, viewport);
            Vector4d pos;

            // Maps to normalized device coordinates, flipping Y and taking depth from [0,1] to
            // [-1,1]. Example: with an 800x600 viewport at 0,0, screen (400,300,0) gives (0,0,-1).
            pos.X = (screen.X - (float)viewport[0]) / viewport[2] * 2.0f - 1.0f;
            pos.Y = 1.0f - (screen.Y - (float)viewport[1]) / viewport[3] * 2.0f;
            pos.Z = screen.Z * 2.0f - 1.0f;
            pos.W = 1.0f;

            Vector4d vec = Vector4d.Transform(pos, Matrix4d.Invert(projectionViewModelMatrix));
            // Dividing by W undoes the perspective step of the inverted matrix.
            return new Vector3d(vec.X, vec.Y, vec.Z) / vec.W;
        }

        /// <summary>
        /// Transforms a point with W = 1 in column-vector form, using M14, M24 and M34 as the
        /// translation, then divides by the resulting W.
        /// </summary>
        public static Vector3d prj(Vector3d inVec, Matrix4d matrix)
        {
            double invWtmp = 1.0f / ((inVec.X) * matrix.M41 + (inVec.Y) * matrix.M42 + (inVec.Z) * matrix.M43 + matrix.M44);

            Vector3d outVec = new Vector3d(
                    ((inVec.X) * matrix.M11 + (inVec.Y) * matrix.M12 + (inVec.Z) * matrix.M13 + matrix.M14) * invWtmp,
                    ((inVec.X) * matrix.M21 + (inVec.Y) * matrix.M22 + (inVec.Z) * matrix.M23 + matrix.M24) * invWtmp,
                    ((inVec.X) * matrix.M31 + (inVec.Y) * matrix.M32 + (inVec.Z) * matrix.M33 + matrix.M34) * invWtmp);

            return outVec;
        }

        /// <summary>
        /// Assumes the viewport starts at 0,0.
        /// </summary>
        public static Ray getPickRay(float screenX, float screenY, float viewportWidth, float viewportHeight, Matrix4d viewProjectionMatrix)
        {
            return getPickRay(screenX, screenY, 0, 0, viewportWidth, viewportHeight, viewProjectionMatrix);
        }

        public static Ray getPickRay(double screenX, double screenY, double viewportX, double viewportY, double viewportWidth, double viewportHeight, Matrix4d viewProjectionMatrix)
        {
            // Start point is the cursor at depth 0. The second point is the cursor at
            // depth 1. Their difference becomes the direction.
            Ray ray = new Ray(new Vector3d(screenX, screenY, 0), new Vector3d(screenX, screenY, 1));
            ray.Origin = UnProject(ray.Origin, viewportX, viewportY, viewportWidth, viewportHeight, viewProjectionMatrix);
            ray.Direction = UnProject(ray.Direction, viewportX, viewportY, viewportWidth, viewportHeight, viewProjectionMatrix);

            // The far point minus the near point gives the ray direction, which is then normalized
            // to unit length; Origin stays on the near plane.
            ray.Direction = Vector3d.Subtract(ray.Direction, ray.Origin);

            ray.Direction = Vector3d.Normalize(ray.Direction);
            return ray;
        }
    }
}
