/*
 * Builds and binds a GL program that writes each fragment's interpolated model-space position into
 * RGB and the current object id into alpha. Activate compiles and links the program on its first
 * call and caches the handle and three uniform locations in statics; later calls only bind the
 * cached program. Either way it then passes the locations, tagged Shaders.HITTEST, to Shader so
 * the current matrices and object id are uploaded.
 */
using System;
using OGLEngine.Native;

namespace OGLEngine
{
	internal class HitTestShader
	{
		private const string vsSource =
			"SHADER_VERSION" +
			"uniform highp mat4 u_matModelView;" +
			"uniform highp mat4 u_matProjection;" +
			"in highp vec3 in_position;" +
			"out highp vec3 var_position;" +
			"void main(void) {" +
			"var_position = in_position;" +
			"gl_Position  = u_matProjection * (u_matModelView * vec4(in_position, 1));" +
		"}";
		
		private const string fsSource =
			"SHADER_VERSION" +
			"uniform highp float u_objectId;" +
			"in highp vec3 var_position;" +
			"out highp vec4 out_color;" +
			"void main(void) {" +
			"out_color = vec4(var_position, u_objectId);" +
		"}";
		
		private static int program;
		
		private static int uniMatModelView;
		private static int uniMatProjection;
		private static int uniObjectId;
		
		internal static void Activate()
		{
			// A handle of zero means no program has been built yet, so the compile-and-link path
			// runs once and the cached handle is reused afterwards.
			if(program == 0)
			{
				// Create and compile shaders
				program = Engine.GL.CreateProgram();
				int vs = Engine.GL.CreateShader(GLEnum.VERTEX_SHADER);
				int fs = Engine.GL.CreateShader(GLEnum.FRAGMENT_SHADER);
				
				// The SHADER_VERSION placeholder is swapped for Shader.VersionString before the
				// source is compiled.
				Engine.GL.ShaderSource(vs, vsSource.Replace("SHADER_VERSION", Shader.VersionString));
				Engine.GL.CompileShader(vs);
				Engine.GL.AttachShader(program, vs);
				// Deleting a shader that is attached only flags it in GL; it is freed once the
				// program that holds it is deleted.
				Engine.GL.DeleteShader(vs);

				Engine.GL.ShaderSource(fs, fsSource.Replace("SHADER_VERSION", Shader.VersionString));
				Engine.GL.CompileShader(fs);
				Engine.GL.AttachShader(program, fs);
				Engine.GL.DeleteShader(fs);

				// Attribute bindings take effect only at link time, so this must come before
				// LinkProgram.
				Engine.GL.BindAttribLocation(program, 0, "in_position");

				Engine.GL.LinkProgram(program);
				Engine.GL.UseProgram(program);

				// Set uniform locations
				uniMatModelView  = Engine.GL.GetUniformLocation(program, "u_matModelView");
				uniMatProjection = Engine.GL.GetUniformLocation(program, "u_matProjection");
				uniObjectId      = Engine.GL.GetUniformLocation(program, "u_objectId");
			}
			else
				Engine.GL.UseProgram(program);
			
			// Set current matrices
			Shader.SetMatModelViewUniform (Shaders.HITTEST, uniMatModelView);
			Shader.SetMatProjectionUniform(Shaders.HITTEST, uniMatProjection);
			Shader.SetObjectIdUniform     (Shaders.HITTEST, uniObjectId);
		}
	}
}
