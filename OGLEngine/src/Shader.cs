/*
 * Holds the rendering state shared by the shader programs and uploads it to GL uniforms only when
 * needed. Callers set the color, object id, matrices and lights of each frame here, and each
 * program's Activate calls the Set...Uniform methods with its own uniform locations. For each
 * uniform, a set records which programs already hold the current value: changing the value clears
 * the set, and an upload adds that program to it. NewFrame must run before the lights of a new
 * frame are added.
 */
using OGLEngine.Entities;
using OGLEngine.Math;

using OGLEngine.Native;
using System.Collections.Generic;

namespace OGLEngine
{
    internal class Shader
    {
        /*
         * This field stores the texture currently bound.
         */
        private static int texture;

        /*
         * These are things to keep track of lights being sent to shaders.
         */
        private static int ambLightCount;
        private static int parLightCount;
        private static int pointLightCount;
        /// <summary>
        /// This buffer holds one matrix at a time for the upload calls, and its 16 floats fit a 4x4
        /// matrix.
        /// </summary>
        private static readonly float[] matrixData = new float[16];

        /*
         * This vector is used as a scratch pad.
         */
        private static readonly Vector3D v3d = new Vector3D();

        /*
         * These arrays store light data.
         */
        private static float[] ambLights = new float[16 * 3];
        /// <summary>
        /// Each directional light takes six floats, direction then color, so each 48-float array
        /// holds 16 vec3 entries, two per light.
        /// </summary>
        private static float[] parLights = new float[16 * 3];
        /// <summary>
        /// Each point light takes eight floats, position and range then color and attenuation, sent
        /// as two vec4 entries per light.
        /// </summary>
        private static float[] pointLights = new float[16 * 4];

        /*
         * This method adds the given directional light to the selected data array.
         */
        private static void AddDirectionalLight(DirectionalLight light, Matrix4D transform, float[] dst, int offset)
        {
            // The light direction is copied into the scratch vector v3d, transformed with
            // ApplyToDirVector and normalized before its components are written.
            transform.ApplyToDirVector(v3d.Assign(light.Direction)).Normalize();
            dst[offset] = v3d.X;
            dst[offset + 1] = v3d.Y;
            dst[offset + 2] = v3d.Z;
            dst[offset + 3] = light.FrontColor.X;
            dst[offset + 4] = light.FrontColor.Y;
            dst[offset + 5] = light.FrontColor.Z;
        }

        /*
         * This method adds the given point light to the point light array.
         */
        private static void AddPointLight(PointLight light, Matrix4D transform, float[] dst, int offset)
        {
            // The position goes through ApplyToPoint and is not normalized. Range and attenuation
            // fill the fourth component of each of the light's two vec4 entries.
            transform.ApplyToPoint(v3d.Assign(light.Position));
            dst[offset] = v3d.X;
            dst[offset + 1] = v3d.Y;
            dst[offset + 2] = v3d.Z;
            dst[offset + 3] = light.Range;
            dst[offset + 4] = light.FrontColor.X;
            dst[offset + 5] = light.FrontColor.Y;
            dst[offset + 6] = light.FrontColor.Z;
            dst[offset + 7] = light.Attenuation;
        }

        /*
         * This field stores the current color.
         */
        private static readonly Vector4D color = new Vector4D(1, 1, 1, 1);

        internal static Vector4D Color {
            get
            {
                return color.Clone();
            }

            set
            {
                color.Assign(value);
                // Clearing the set marks every program as lacking the new color, so the next
                // setColorUniform call for each program uploads it.
                colorChanged.Clear();
            }
        }

        /*
         * This field stores the current object id.
         */
        private static float objectId;

        internal static float ObjectId {
            get
            {
                return objectId;
            }

            set
            {
                objectId = value;
                // Clearing the set makes the next SetObjectIdUniform call for each program upload
                // the new id.
                objectIdChanged.Clear();
            }
        }

        internal static int Texture {
            get
            {
                return texture;
            }

            set
            {
                texture = value;

                // Textures are always bound to unit 0, the unit that FixedColorShader points its
                // sampler at.
                Engine.GL.ActiveTexture(GLEnum.TEXTURE0);
                Engine.GL.BindTexture(GLEnum.TEXTURE_2D, texture);
            }
        }

        /*
         * This field stores the current model view matrix.
         */
        internal static readonly Matrix4D MatModelView = new Matrix4D();

        internal static string VersionString {
            get
            {
                // The GLSL version line put in front of shader sources depends on whether GL is
                // the desktop or the embedded variant.
                switch (Engine.GL.Type)
                {
                    case GLType.DESKTOP:
                        return "#version 330\n";

                    case GLType.EMBEDDED:
                        return "#version 300 es\n";
                    default:
                        return "";
                }
            }
        }

        /*
         * This field stores the projection matrix with uploaded data.
         */
        internal static readonly Matrix4D MatProjection = new Matrix4D();

        /*
         * These fields keep track of which shader has already the latest data uploaded.
         */
        private static readonly ISet<Shaders> matModelViewChanged = new HashSet<Shaders>();
        /// <summary>
        /// Despite the names, each set holds the programs that are already up to date, so an empty
        /// set means every program needs an upload.
        /// </summary>
        private static readonly ISet<Shaders> matNormalChanged = new HashSet<Shaders>();
        private static readonly ISet<Shaders> matProjectionChanged = new HashSet<Shaders>();
        private static readonly ISet<Shaders> lightsChanged = new HashSet<Shaders>();
        private static readonly ISet<Shaders> colorChanged = new HashSet<Shaders>();
        private static readonly ISet<Shaders> objectIdChanged = new HashSet<Shaders>();

        /*
         * This method actives the appropriate shader program. The hit test shader is independent of light shaders.
         */
        internal static void ActivateHitTestShader()
        {
            HitTestShader.Activate();
        }

        /*
         * This method activates the light-independent or light-dependent shader as needed.
         */
        internal static void ActivateTextureShader(bool light)
        {
            if (light)
            {
                LightShader.Activate();
            }
            else
            {
                FixedColorShader.Activate();
            }
        }

        /*
         * This method adds a light using its type and the given model view transform matrix.
         */
        internal static void AddLight(Light light, Matrix4D transform)
        {
            switch (light.Type)
            {
                case EntityType.LIGHT_AMBIENT:
                    // The offset is count * 6 floats, so the third ambient light (count 2) starts
                    // at index 12.
                    AddDirectionalLight((DirectionalLight)light, transform, ambLights, ambLightCount * 3 * 2);
                    ambLightCount++;
                    break;
                case EntityType.LIGHT_PARALLEL:
                    AddDirectionalLight((DirectionalLight)light, transform, parLights, parLightCount * 3 * 2);
                    parLightCount++;
                    break;
                case EntityType.LIGHT_POINT:
                    // Point lights advance 8 floats each, so the second one starts at index 8.
                    AddPointLight((PointLight)light, transform, pointLights, pointLightCount * 4 * 2);
                    pointLightCount++;
                    break;
            }

            // Adding any light makes every program's light uniforms out of date.
            lightsChanged.Clear();
        }

        /*
         * This method prepares the shader module for drawing a new frame.
         */
        internal static void NewFrame()
        {
            ambLightCount = 0;
            parLightCount = 0;
            pointLightCount = 0;
            // Counts restart at zero, so this frame's lights overwrite the slots from index 0.
            // Clearing the set forces the next upload to carry the new counts.
            lightsChanged.Clear();
        }

        /*
         *
         * These methods keep track of uploading new data to the shaders and reject redundant uploads.
         *
         */

        internal static void setColorUniform(Shaders shader, int location)
        {
            if (colorChanged.Contains(shader))
            {
                return;
            }

            Engine.GL.Uniform4(location, color.X, color.Y, color.Z, color.W);
            colorChanged.Add(shader);
        }

        internal static void SetLightUniform(Shaders shader, int locAmbLights, int locAmbLightCount, int locParLights, int locParLightCount, int locPointLights, int locPointLightCount)
        {
            if (lightsChanged.Contains(shader))
            {
                return;
            }

            Engine.GL.Uniform3(locAmbLights, 16, ambLights);
            // Counts are doubled because each light fills two array entries. The arrays themselves
            // are always sent at their full 16 entries.
            Engine.GL.Uniform1(locAmbLightCount, ambLightCount * 2);
            Engine.GL.Uniform3(locParLights, 16, parLights);
            Engine.GL.Uniform1(locParLightCount, parLightCount * 2);
            Engine.GL.Uniform4(locPointLights, 16, pointLights);
            Engine.GL.Uniform1(locPointLightCount, pointLightCount * 2);
            lightsChanged.Add(shader);
        }

        internal static void SetMatModelViewUniform(Shaders shader, int location)
        {
            // A changed model-view matrix makes both the model-view and the normal-matrix uploads
            // out of date for all programs, since the normal matrix comes from MatModelView. Both
            // sets are cleared here so SetMatNormalUniform still uploads after this method has
            // already reset Changed.
            if (MatModelView.Changed)
            {
                matModelViewChanged.Clear();
                matNormalChanged.Clear();
                MatModelView.Changed = false;
            }
            else if (matModelViewChanged.Contains(shader))
            {
                return;
            }

            MatModelView.CopyDataTo(matrixData);
            Engine.GL.UniformMatrix4(location, 1, false, matrixData);
            matModelViewChanged.Add(shader);
        }

        internal static void SetMatNormalUniform(Shaders shader, int location)
        {
            if (MatModelView.Changed)
            {
                matModelViewChanged.Clear();
                matNormalChanged.Clear();
                MatModelView.Changed = false;
            }
            else if (matNormalChanged.Contains(shader))
            {
                return;
            }

            // CopyNmDataTo fills the scratch buffer from MatModelView, which is then sent as a
            // single 3x3 matrix.
            MatModelView.CopyNmDataTo(matrixData);
            Engine.GL.UniformMatrix3(location, 1, false, matrixData);
            matNormalChanged.Add(shader);
        }

        internal static void SetMatProjectionUniform(Shaders shader, int location)
        {
            // Projection tracking works the same way, but only one set depends on this matrix.
            if (MatProjection.Changed)
            {
                matProjectionChanged.Clear();
                MatProjection.Changed = false;
            }
            else if (matProjectionChanged.Contains(shader))
            {
                return;
            }

            MatProjection.CopyDataTo(matrixData);
            Engine.GL.UniformMatrix4(location, 1, false, matrixData);
            matProjectionChanged.Add(shader);
        }

        internal static void SetObjectIdUniform(Shaders shader, int location)
        {
            if (objectIdChanged.Contains(shader))
            {
                return;
            }

            Engine.GL.Uniform1(location, objectId);
            objectIdChanged.Add(shader);
        }
    }
}
