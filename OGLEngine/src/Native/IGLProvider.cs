/*
 * Declares the set of GL calls the engine makes, with object handles passed as plain ints and
 * constants passed as GLEnum or GLMask, so that desktop and embedded implementations, told apart
 * by Type, can stand behind one interface. Gen and Delete methods each handle a single object name
 * instead of GL's array form. Shader code reaches it through Engine.GL and calls it in GL order:
 * create, compile, attach, link, then query uniforms.
 */
using System;
using OGLEngine.Native;

namespace OGLEngine.Native
{
	public interface IGLProvider
	{
		/// <summary> Type of the underlying provider. Typically Desktop or ES. </summary>
		GLType Type { get ; }

		void ActiveTexture(GLEnum texture);
		void AttachShader(int program, int shader);
		void BindAttribLocation(int program, int index, string name);
		void BindBuffer(GLEnum target, int buffer);
		void BindFramebuffer(GLEnum target, int fbo);
		void BindRenderbuffer(GLEnum target, int rbo);
		void BindTexture(GLEnum target, int texture);
		void BindVertexArray(int vao);
		/// <summary>
		/// As in glBufferData, size is a count of bytes and not of elements; for example, 100
		/// floats need a size of 400.
		/// </summary>
		void BufferData<T>(GLEnum target, IntPtr size, T[] data, GLEnum usage)
			where T : struct;
		void BlendFunc(GLEnum sfactor, GLEnum dfactor);
		void Clear(GLMask mask);
		void ClearColor(float red, float green, float blue, float alpha);
		void ClearDepth(float depth);
		void CompileShader(int shader);
		int CreateProgram();
		int CreateShader(GLEnum shaderType);
		void CullFace(GLEnum mode);
		void DeleteBuffer(int buffer);
		void DeleteFramebuffer(int fbo);
		void DeleteProgram(int program);
		void DeleteRenderbuffer(int rbo);
		void DeleteShader(int shader);
		void DeleteTexture(int texture);
		void DeleteVertexArray(int vao);
		void Disable(GLEnum cap);
		void DrawBuffers(params GLEnum[] bufs);
		/// <summary>
		/// With an element buffer bound, indices is a byte offset into that buffer rather than a
		/// client pointer.
		/// </summary>
		void DrawElements(GLEnum mode, int count, GLEnum type, IntPtr indices);
		void Enable(GLEnum cap);
		void EnableVertexAttribArray(int index);
		void Finish();
		void FramebufferRenderbuffer(GLEnum target, GLEnum attachment, GLEnum renderbuffertarget, int rbo);
		void FramebufferTexture2D(GLEnum target, GLEnum attachment, GLEnum texturetarget, int texture, int level);
		int GenBuffer();
		void GenerateMipmap(GLEnum target);
		int GenFramebuffer();
		int GenRenderbuffer();
		int GenTexture();
		int GenVertexArray();
		float GetFloat(GLEnum pname);
		int GetInteger(GLEnum pname);
		string GetProgramInfoLog(int program);
		string GetShaderInfoLog(int shader);
		int GetUniformLocation(int program, string name);
		void LinkProgram(int program);
		void ReadBuffer(GLEnum mode);
		/// <summary>
		/// The pixels array must hold at least width × height values for the given format and type,
		/// or GL reads past it.
		/// </summary>
		void ReadPixels<T>(int x, int y, int width, int height, GLEnum format, GLEnum type, T[] pixels)
			where T : struct;
		void RenderbufferStorage(GLEnum target, GLEnum internalFormat, int width, int height);
		void Scissor(int x, int y, int width, int height);
		void ShaderSource(int shader, string source);
		/// <summary>
		/// As in GL, a zero pixels pointer only allocates the texture storage and leaves its
		/// contents undefined.
		/// </summary>
		void TexImage2D(GLEnum target, int level, GLEnum internalformat, int width, int height, int border, GLEnum format, GLEnum type, IntPtr pixels);
		void TexImage2D<T>(GLEnum target, int level, GLEnum internalformat, int width, int height, int border, GLEnum format, GLEnum type, T[] pixels)
			where T : struct;
		void TexParameter(GLEnum target, GLEnum pname, int param);
		void TexParameter(GLEnum target, GLEnum pname, float param);
		/// <summary>
		/// This allocates immutable storage for all levels at once, so later uploads must fit those
		/// sizes.
		/// </summary>
		void TexStorage2D(GLEnum target, int levels, GLEnum internalformat, int width, int height);
		void Uniform1(int location, int v0);
		void Uniform1(int location, float v0);
		/// <summary>
		/// The array overloads take count elements of that uniform's width, so the array holds
		/// count × components floats; for example, Uniform3 with count 16 needs 48 floats.
		/// </summary>
		void Uniform1(int location, int count, float[] value);
		void Uniform2(int location, float v0, float v1);
		void Uniform2(int location, int count, float[] value);
		void Uniform3(int location, float v0, float v1, float v2);
		void Uniform3(int location, int count, float[] value);
		void Uniform4(int location, float v0, float v1, float v2, float v3);
		void Uniform4(int location, int count, float[] value);
		void UniformMatrix2(int location, int count, bool transpose, float[] value);
		void UniformMatrix3(int location, int count, bool transpose, float[] value);
		/// <summary>
		/// With transpose false, GL reads the values in column-major order.
		/// </summary>
		void UniformMatrix4(int location, int count, bool transpose, float[] value);
		void UseProgram(int program);
		/// <summary>
		/// Offset is a byte offset into the bound array buffer, and a stride of 0 means the
		/// attributes are tightly packed.
		/// </summary>
		void VertexAttribPointer(int index, int size, GLEnum type, bool normalized, int stride, int offset);
		void Viewport(int x, int y, int width, int height);
	}
}
