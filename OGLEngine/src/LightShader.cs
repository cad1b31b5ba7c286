/*
 * Builds and binds the lit, textured GL program. The vertex stage sums ambient and parallel light
 * per vertex and passes it on in var_color. The fragment stage adds point light per fragment and
 * multiplies the result by u_color and the texture sample. Activate compiles and links the program
 * on its first call and caches the handle and eleven uniform locations in statics; later calls
 * only bind it. Either way it then hands the locations, tagged Shaders.LIGHT, to Shader, which
 * uploads the matrices, the color and the light arrays.
 */
using System;
using OGLEngine.Native;

namespace OGLEngine
{
	internal class LightShader
	{
		/// <summary>
		/// Ambient and parallel lights each take two consecutive array entries, a direction and
		/// then a color, and the loops step by two, so 16 slots hold at most eight lights of each
		/// kind. Ambient light uses (dot + 1) / 2: a normal equal to the direction gets the full
		/// color, a perpendicular one gets half, and an opposite one gets none. For normal (0,0,1)
		/// and direction (1,0,0) the factor is 0.5. Parallel light is clamped Lambert, max(dot, 0).
		/// The normal is transformed by u_matNormal and renormalized before use.
		/// </summary>
		private const string vsSource =
			"SHADER_VERSION" +
			"uniform highp   mat4 u_matModelView;" +
			"uniform highp   mat3 u_matNormal;" +
			"uniform highp   mat4 u_matProjection;" +
			"uniform mediump vec3 u_ambLights[16];" +
			"uniform lowp    int  u_ambLightCount;" +
			"uniform mediump vec3 u_parLights[16];" +
			"uniform lowp    int  u_parLightCount;" +
			"in highp   vec3 in_position;" +
			"in mediump vec3 in_normal;" +
			"in mediump vec2 in_texCoord;" +
			"out highp   vec3 var_pos;" +
			"out lowp    vec3 var_color;" +
			"out mediump vec2 var_texCoord;" +
			"out mediump vec3 var_normal;" +
			"void main(void) {" +
			"lowp  int  i;" +
			"highp vec4 eyePos = u_matModelView * vec4(in_position, 1);" +
			"var_color    = vec3(0, 0, 0);" +
			"var_pos      = eyePos.xyz;" +
			"var_texCoord = in_texCoord;" +
			"var_normal   = normalize(u_matNormal * in_normal);" +
			"for(i = 0; i < u_ambLightCount; i += 2)" +
			"var_color += (dot(var_normal, u_ambLights[i]) + 1.0) * 0.5 * u_ambLights[i + 1];" +
			"for(i = 0; i < u_parLightCount; i += 2)" +
			"var_color += max(dot(var_normal, u_parLights[i]), 0.0) * u_parLights[i + 1];" +
			"gl_Position = u_matProjection * eyePos;" +
		"}";
		
		/// <summary>
		/// Point lights hold pairs too: position and range, then color and attenuation. A point
		/// light fades from its full color at its position to none at its range, with the
		/// attenuation as exponent. The final color multiplies u_color, the summed light with
		/// alpha 1, and the texture sample. Output alpha is therefore u_color alpha times texture
		/// alpha.
		/// </summary>
		private const string fsSource =
			"SHADER_VERSION" +
			"uniform highp vec4      u_pointLights[16];" +
			"uniform lowp  int       u_pointLightCount;" +
			"uniform lowp  vec4      u_color;" +
			"uniform lowp  sampler2D u_texture;" +
			"in highp   vec3 var_pos;" +
			"in lowp    vec3 var_color;" +
			"in mediump vec2 var_texCoord;" +
			"in mediump vec3 var_normal;" +
			"out lowp vec4 out_color;" +
			"void main(void) {" +
			"lowp    int   i;" +
			"mediump vec4  l1;" +
			"highp   vec4  l2;" +
			"mediump float dist;" +
			"mediump vec3  lightColor = vec3(0, 0, 0);" +
			"mediump vec3  normal     = normalize(var_normal);" +
			"mediump vec3  lightVec;" +
			"for(i = 0; i < u_pointLightCount; i += 2) {" +
			"l2 = u_pointLights[i];" +
			"l1 = u_pointLights[i + 1];" +
			"lightVec = l2.xyz - var_pos;" +
			"dist = length(lightVec);" +
			"lightColor += max(dot(normal, lightVec / dist), 0.0) * pow(max(1.0 - dist / l2.w, 0.0), l1.w) * l1.rgb;" +
			"}" +
			"out_color = u_color * vec4(lightColor + var_color, 1) * texture(u_texture, var_texCoord);" +
		"}";
		
		/// <summary>
		/// Zero until the first Activate call builds the program.
		/// </summary>
		private static int program;
		
		/// <summary>
		/// Locations are read once after linking and reused on every later activation.
		/// </summary>
		private static int uniMatModelView;
		private static int uniMatNormal;
		private static int uniMatProjection;
		private static int uniAmbLights;
		private static int uniAmbLightCount;
		private static int uniParLights;
		private static int uniParLightCount;
		private static int uniPointLights;
		private static int uniPointLightCount;
		private static int uniColor;
		private static int uniTexture;
		
		internal static void Activate()
		{
			// This uses the same lazy pattern as the hit-test shader: build once, then only call
			// UseProgram.
			if(program == 0)
			{
				// Create and compile shaders
				program = Engine.GL.CreateProgram();
				int vs = Engine.GL.CreateShader(GLEnum.VERTEX_SHADER);
				int fs = Engine.GL.CreateShader(GLEnum.FRAGMENT_SHADER);
				
				Engine.GL.ShaderSource(vs, vsSource.Replace("SHADER_VERSION", Shader.VersionString));
				Engine.GL.CompileShader(vs);
				Engine.GL.AttachShader(program, vs);
				Engine.GL.DeleteShader(vs);

				Engine.GL.ShaderSource(fs, fsSource.Replace("SHADER_VERSION", Shader.VersionString));
				Engine.GL.CompileShader(fs);
				Engine.GL.AttachShader(program, fs);
				Engine.GL.DeleteShader(fs);

				// Indices 0, 1 and 2 fix where the position, normal and texture-coordinate arrays
				// must be bound, and they have to be set before linking.
				Engine.GL.BindAttribLocation(program, 0, "in_position");
				Engine.GL.BindAttribLocation(program, 1, "in_normal");
				Engine.GL.BindAttribLocation(program, 2, "in_texCoord");

				Engine.GL.LinkProgram(program);
				Engine.GL.UseProgram(program);

				// Set uniform locations
				uniMatModelView    = Engine.GL.GetUniformLocation(program, "u_matModelView");
				uniMatNormal       = Engine.GL.GetUniformLocation(program, "u_matNormal");
				uniMatProjection   = Engine.GL.GetUniformLocation(program, "u_matProjection");
				uniAmbLights       = Engine.GL.GetUniformLocation(program, "u_ambLights");
				uniAmbLightCount   = Engine.GL.GetUniformLocation(program, "u_ambLightCount");
				uniParLights       = Engine.GL.GetUniformLocation(program, "u_parLights");
				uniParLightCount   = Engine.GL.GetUniformLocation(program, "u_parLightCount");
				uniPointLights     = Engine.GL.GetUniformLocation(program, "u_pointLights");
				uniPointLightCount = Engine.GL.GetUniformLocation(program, "u_pointLightCount");
				uniColor           = Engine.GL.GetUniformLocation(program, "u_color");
				uniTexture         = Engine.GL.GetUniformLocation(program, "u_texture");
			}
			else
				Engine.GL.UseProgram(program);
			
			// Set current matrices
			Shader.SetMatModelViewUniform (Shaders.LIGHT, uniMatModelView);
			Shader.SetMatNormalUniform    (Shaders.LIGHT, uniMatNormal);
			Shader.SetMatProjectionUniform(Shaders.LIGHT, uniMatProjection);
			Shader.setColorUniform        (Shaders.LIGHT, uniColor);

			// All three light kinds go through one call, each with its array location and its
			// count location.
			Shader.SetLightUniform(Shaders.LIGHT, uniAmbLights, uniAmbLightCount, uniParLights, uniParLightCount, uniPointLights, uniPointLightCount);
		}
	}
}
