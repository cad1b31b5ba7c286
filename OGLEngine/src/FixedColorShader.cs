/*
 * Builds and selects the GL program that draws geometry in one color multiplied by a texture, with
 * no lighting. The program is compiled and linked on the first Activate call and kept in static
 * fields, so later calls only bind it. Each call then passes the stored uniform locations to
 * Shader. Shader uploads the model-view matrix, projection matrix and color only when the
 * FIXED_COLOR program lacks their latest values.
 */
using OGLEngine.Native;

namespace OGLEngine
{
    internal class FixedColorShader
    {
        /*
         * This is the shader source code.
         */
        private const string vsSource =
                "SHADER_VERSION" +

                "uniform highp mat4 u_matModelView;" +
                "uniform highp mat4 u_matProjection;" +

                "in highp   vec3 in_position;" +

                "in mediump vec2 in_texCoord;" +
                "out mediump vec2 var_texCoord;" +

                "void main(void) {" +
                      "var_texCoord = in_texCoord;" +
                      "gl_Position  = u_matProjection * (u_matModelView * vec4(in_position, 1));" +
                "}";

        private const string fsSource =
                "SHADER_VERSION" +

                "uniform lowp    vec4      u_color;" +
                "uniform mediump sampler2D u_texture;" +

                "in mediump vec2 var_texCoord;" +

                "out lowp vec4 out_color;" +

                "void main(void) {" +
                      "out_color = u_color * texture(u_texture, var_texCoord);" +
                "}";

        /// <summary>
        /// Zero means the program has not been built yet, so Activate uses this field as its
        /// one-time initialization flag.
        /// </summary>
        private static int program;

        /*
         * These fields store the uniform locations of the shader program.
         */
        private static int uniMatModelView;
        private static int uniMatProjection;
        private static int uniColor;
        private static int uniTexture;

        internal static void Activate()
        {
            if (program == 0)
            {
                program = Engine.GL.CreateProgram();

                var vertShader = Engine.GL.CreateShader(GLEnum.VERTEX_SHADER);
                var fragShader = Engine.GL.CreateShader(GLEnum.FRAGMENT_SHADER);

                Engine.GL.ShaderSource(vertShader, vsSource.Replace("SHADER_VERSION", Shader.VersionString));
                Engine.GL.CompileShader(vertShader);
                Engine.GL.AttachShader(program, vertShader);
                // An attached shader can be flagged for deletion at once, because GL frees it only
                // when no program holds it any more.
                Engine.GL.DeleteShader(vertShader);

                Engine.GL.ShaderSource(fragShader, fsSource.Replace("SHADER_VERSION", Shader.VersionString));
                Engine.GL.CompileShader(fragShader);
                Engine.GL.AttachShader(program, fragShader);
                Engine.GL.DeleteShader(fragShader);

                // Attribute slots must be bound before LinkProgram to take effect. Slots 0 and 2
                // match the position and texture coordinate slots that CompiledMesh enables, and
                // slot 1 (normals) is not read here.
                Engine.GL.BindAttribLocation(program, 0, "in_position");
                Engine.GL.BindAttribLocation(program, 2, "in_texCoord");

                Engine.GL.LinkProgram(program);

                // The program must be current before the Uniform1 call below, because uniform
                // calls apply to the program in use.
                Engine.GL.UseProgram(program);

                uniMatModelView = Engine.GL.GetUniformLocation(program, "u_matModelView");
                uniMatProjection = Engine.GL.GetUniformLocation(program, "u_matProjection");
                uniColor = Engine.GL.GetUniformLocation(program, "u_color");
                uniTexture = Engine.GL.GetUniformLocation(program, "u_texture");

                // The sampler reads texture unit 0, which is the unit that Shader.Texture binds
                // into.
                Engine.GL.Uniform1(uniTexture, 0);
            }
            else
            {
                Engine.GL.UseProgram(program);
            }

            Shader.SetMatModelViewUniform(Shaders.FIXED_COLOR, uniMatModelView);
            Shader.SetMatProjectionUniform(Shaders.FIXED_COLOR, uniMatProjection);
            Shader.setColorUniform(Shaders.FIXED_COLOR, uniColor);
        }
    }
}
