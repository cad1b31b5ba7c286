/*
 * Implements the engine's IGLProvider for desktop OpenGL by passing each call straight to OpenTK's
 * static GL class. Engine-side GLEnum and GLMask arguments become OpenTK's typed enums through
 * plain enum casts, so the numeric value passes through unchanged and must already be the OpenGL
 * constant. The class keeps no state of its own. Every call acts on whatever GL context is current
 * on the calling thread, so the usual GL ordering holds: for example, a buffer must be bound
 * before BufferData or VertexAttribPointer is called. Util exposes one shared instance as Util.GL.
 */
using System;
using Gl = OpenTK.Graphics.OpenGL.GL;

namespace OGLEngine.Windows
{
	public class GLProvider : OGLEngine.Native.IGLProvider
	{
		/// <summary>
		/// Returns DESKTOP without looking at any context, so the value is available even before a
		/// context exists.
		/// </summary>
		public GLType Type
		{
			get
			{
				return GLType.DESKTOP;
			}
		}

		/// <summary>
		/// The argument is a texture unit constant such as TEXTURE0 plus n; later BindTexture and
		/// TexParameter calls apply to that unit.
		/// </summary>
		public void ActiveTexture(OGLEngine.Native.GLEnum texture)
		{
			Gl.ActiveTexture((OpenTK.Graphics.OpenGL.TextureUnit)texture);
		}

		public void AttachShader(int program, int shader)
		{
			Gl.AttachShader(program, shader);
		}

		/// <summary>
		/// The name-to-index binding only takes effect at the next LinkProgram of that program, so
		/// this call must come before linking.
		/// </summary>
		public void BindAttribLocation(int program, int index, string name)
		{
			Gl.BindAttribLocation(program, index, name);
		}
		
		/// <summary>
		/// Passing 0 as buffer unbinds whatever was bound to that target.
		/// </summary>
		public void BindBuffer(OGLEngine.Native.GLEnum target, int buffer)
		{
			Gl.BindBuffer((OpenTK.Graphics.OpenGL.BufferTarget)target, buffer);
		}
		
		public void BindFramebuffer(OGLEngine.Native.GLEnum target, int fbo)
		{
			Gl.BindFramebuffer((OpenTK.Graphics.OpenGL.FramebufferTarget)target, fbo);
		}
		
		public void BindRenderbuffer(OGLEngine.Native.GLEnum target, int rbo)
		{
			Gl.BindRenderbuffer((OpenTK.Graphics.OpenGL.RenderbufferTarget)target, rbo);
		}
		
		public void BindTexture(OGLEngine.Native.GLEnum target, int texture)
		{
			Gl.BindTexture((OpenTK.Graphics.OpenGL.TextureTarget)target, texture);
		}
		
		/// <summary>
		/// While a vertex array is bound, later VertexAttribPointer, EnableVertexAttribArray and
		/// element buffer bindings are recorded into it; binding 0 stops that.
		/// </summary>
		public void BindVertexArray(int vao)
		{
			Gl.BindVertexArray(vao);
		}
		
		/// <summary>
		/// size is in bytes, not elements: three float elements give 3 * 4 = 12.
		/// </summary>
		public void BufferData<T>(OGLEngine.Native.GLEnum target, IntPtr size, T[] data, OGLEngine.Native.GLEnum usage) where T:struct
		{
			Gl.BufferData<T>((OpenTK.Graphics.OpenGL.BufferTarget)target, size, data, (OpenTK.Graphics.OpenGL.BufferUsageHint)usage);
		}

		public void BlendFunc(OGLEngine.Native.GLEnum sfactor, OGLEngine.Native.GLEnum dfactor)
		{
			// The two factors are cast to separate OpenTK enums, but both come from the same
			// engine GLEnum values.
			Gl.BlendFunc((OpenTK.Graphics.OpenGL.BlendingFactorSrc)sfactor, (OpenTK.Graphics.OpenGL.BlendingFactorDest)dfactor);
		}

		/// <summary>
		/// The mask may combine several bits, for example colour and depth together; the cast keeps
		/// the combined integer.
		/// </summary>
		public void Clear(OGLEngine.Native.GLMask mask)
		{
			Gl.Clear((OpenTK.Graphics.OpenGL.ClearBufferMask)mask);
		}

		public void ClearColor(float red, float green, float blue, float alpha)
		{
			Gl.ClearColor(red, green, blue, alpha);
		}

		public void ClearDepth(float depth)
		{
			// OpenTK's ClearDepth takes a double, so the float widens implicitly without losing
			// precision.
			Gl.ClearDepth(depth);
		}
		
		public void CompileShader(int shader)
		{
			Gl.CompileShader(shader);
		}
		
		public int CreateProgram()
		{
			// OpenGL returns 0 when no program object could be created, and that value is passed
			// back unchanged.
			return Gl.CreateProgram();
		}
		
		public int CreateShader(OGLEngine.Native.GLEnum shaderType)
		{
			return Gl.CreateShader((OpenTK.Graphics.OpenGL.ShaderType)shaderType);
		}

		public void CullFace(OGLEngine.Native.GLEnum mode)
		{
			Gl.CullFace((OpenTK.Graphics.OpenGL.CullFaceMode)mode);
		}
		
		public void DeleteBuffer(int buffer)
		{
			Gl.DeleteBuffer(buffer);
		}
		
		public void DeleteFramebuffer(int fbo)
		{
			Gl.DeleteFramebuffer(fbo);
		}
		
		public void DeleteProgram(int program)
		{
			Gl.DeleteProgram(program);
		}
		
		public void DeleteRenderbuffer(int rbo)
		{
			Gl.DeleteRenderbuffer(rbo);
		}
		
		public void DeleteShader(int shader)
		{
			Gl.DeleteShader(shader);
		}
		
		public void DeleteTexture(int texture)
		{
			Gl.DeleteTexture(texture);
		}

		public void DeleteVertexArray(int vao)
		{
			Gl.DeleteVertexArray(vao);
		}

		public void Disable(OGLEngine.Native.GLEnum cap)
		{
			Gl.Disable((OpenTK.Graphics.OpenGL.EnableCap)cap);
		}
		
		/// <summary>
		/// Only a single-entry call reaches OpenGL, through glDrawBuffer with bufs[0]; an empty
		/// array or two or more entries issue no GL call at all.
		/// </summary>
		public void DrawBuffers(params OGLEngine.Native.GLEnum[] bufs)
		{
			if (bufs.Length == 1)
			{
				Gl.DrawBuffer((OpenTK.Graphics.OpenGL.DrawBufferMode)bufs[0]);
			}
		}
		
		/// <summary>
		/// When an element array buffer is bound, indices is a byte offset into it; for example,
		/// skipping six ushort indices means an offset of 12.
		/// </summary>
		public void DrawElements(OGLEngine.Native.GLEnum mode, int count, OGLEngine.Native.GLEnum type, IntPtr indices)
		{
			Gl.DrawElements((OpenTK.Graphics.OpenGL.PrimitiveType)mode, count, (OpenTK.Graphics.OpenGL.DrawElementsType)type, indices);
		}
		
		public void Enable(OGLEngine.Native.GLEnum cap)
		{
			Gl.Enable((OpenTK.Graphics.OpenGL.EnableCap)cap);
		}

		public void EnableVertexAttribArray(int index)
		{
			Gl.EnableVertexAttribArray(index);
		}
		
		public void Finish()
		{
			Gl.Finish();
		}
		
		public void FramebufferRenderbuffer(OGLEngine.Native.GLEnum target, OGLEngine.Native.GLEnum attachment, OGLEngine.Native.GLEnum renderbuffertarget, int rbo)
		{
			Gl.FramebufferRenderbuffer((OpenTK.Graphics.OpenGL.FramebufferTarget)target, (OpenTK.Graphics.OpenGL.FramebufferAttachment)attachment, (OpenTK.Graphics.OpenGL.RenderbufferTarget)renderbuffertarget, rbo);
		}
		
		public void FramebufferTexture2D(OGLEngine.Native.GLEnum target, OGLEngine.Native.GLEnum attachment, OGLEngine.Native.GLEnum texturetarget, int texture, int level)
		{
			Gl.FramebufferTexture2D((OpenTK.Graphics.OpenGL.FramebufferTarget)target, (OpenTK.Graphics.OpenGL.FramebufferAttachment)attachment, (OpenTK.Graphics.OpenGL.TextureTarget)texturetarget, texture, level);
		}
		
		public int GenBuffer()
		{
			return Gl.GenBuffer();
		}

		public void GenerateMipmap(OGLEngine.Native.GLEnum target)
		{
			Gl.GenerateMipmap((OpenTK.Graphics.OpenGL.GenerateMipmapTarget)target);
		}
		
		public int GenFramebuffer()
		{
			return Gl.GenFramebuffer();
		}
		
		public int GenRenderbuffer()
		{
			return Gl.GenRenderbuffer();
		}
		
		public int GenTexture()
		{
			return Gl.GenTexture();
		}
		
		public int GenVertexArray()
		{
			return Gl.GenVertexArray();
		}
		
		public float GetFloat(OGLEngine.Native.GLEnum pname)
		{
			// Reads one value for pname; queries that return several values yield only the first
			// through this overload.
			return Gl.GetFloat((OpenTK.Graphics.OpenGL.GetPName)pname);
		}

		public int GetInteger(OGLEngine.Native.GLEnum pname)
		{
			return Gl.GetInteger((OpenTK.Graphics.OpenGL.GetPName)pname);
		}
		
		public string GetProgramInfoLog(int program)
		{
			// The log is filled by LinkProgram, and GetShaderInfoLog's log by CompileShader, so
			// read them after those calls.
			return Gl.GetProgramInfoLog(program);
		}
		
		public string GetShaderInfoLog(int shader)
		{
			return Gl.GetShaderInfoLog(shader);
		}
		
		public int GetUniformLocation(int program, string name)
		{
			// OpenGL yields -1 for a name that is not an active uniform of a linked program. The
			// Uniform calls below silently ignore location -1.
			return Gl.GetUniformLocation(program, name);
		}
		
		public void LinkProgram(int program)
		{
			Gl.LinkProgram(program);
		}
		
		public void ReadBuffer(OGLEngine.Native.GLEnum mode)
		{
			// Selects the buffer that ReadPixels reads from on the currently bound framebuffer.
			Gl.ReadBuffer((OpenTK.Graphics.OpenGL.ReadBufferMode)mode);
		}
		
		public void ReadPixels<T>(int x, int y, int width, int height, OGLEngine.Native.GLEnum format, OGLEngine.Native.GLEnum type, T[] pixels) where T:struct
		{
			// The pixels array must hold at least width * height * components values; for example,
			// 4 x 2 RGBA bytes need 32.
			Gl.ReadPixels<T>(x, y, width, height, (OpenTK.Graphics.OpenGL.PixelFormat)format, (OpenTK.Graphics.OpenGL.PixelType)type, pixels);
		}
		
		public void RenderbufferStorage(OGLEngine.Native.GLEnum target, OGLEngine.Native.GLEnum internalFormat, int width, int height)
		{
			Gl.RenderbufferStorage((OpenTK.Graphics.OpenGL.RenderbufferTarget)target, (OpenTK.Graphics.OpenGL.RenderbufferStorage)internalFormat, width, height);
		}

		public void Scissor(int x, int y, int width, int height)
		{
			Gl.Scissor(x, y, width, height);
		}
		
		public void ShaderSource(int shader, string source)
		{
			Gl.ShaderSource(shader, source);
		}

		public void TexImage2D(OGLEngine.Native.GLEnum target, int level, OGLEngine.Native.GLEnum internalformat, int width, int height, int border, OGLEngine.Native.GLEnum format, OGLEngine.Native.GLEnum type, IntPtr pixels)
		{
			// An IntPtr.Zero pixels argument allocates the level without uploading data, as is
			// done for render targets.
			Gl.TexImage2D((OpenTK.Graphics.OpenGL.TextureTarget)target, level, (OpenTK.Graphics.OpenGL.PixelInternalFormat)internalformat, width, height, border, (OpenTK.Graphics.OpenGL.PixelFormat)format, (OpenTK.Graphics.OpenGL.PixelType)type, pixels);
		}

		public void TexImage2D<T>(OGLEngine.Native.GLEnum target, int level, OGLEngine.Native.GLEnum internalformat, int width, int height, int border, OGLEngine.Native.GLEnum format, OGLEngine.Native.GLEnum type, T[] pixels) where T:struct
		{
			Gl.TexImage2D<T>((OpenTK.Graphics.OpenGL.TextureTarget)target, level, (OpenTK.Graphics.OpenGL.PixelInternalFormat)internalformat, width, height, border, (OpenTK.Graphics.OpenGL.PixelFormat)format, (OpenTK.Graphics.OpenGL.PixelType)type, pixels);
		}
		
		public void TexParameter(OGLEngine.Native.GLEnum target, OGLEngine.Native.GLEnum pname, int param)
		{
			Gl.TexParameter((OpenTK.Graphics.OpenGL.TextureTarget)target, (OpenTK.Graphics.OpenGL.TextureParameterName)pname, param);
		}
		
		/// <summary>
		/// The float overload sends glTexParameterf, while the int overload above sends
		/// glTexParameteri, so the chosen overload decides how param is read.
		/// </summary>
		public void TexParameter(OGLEngine.Native.GLEnum target, OGLEngine.Native.GLEnum pname, float param)
		{
			Gl.TexParameter((OpenTK.Graphics.OpenGL.TextureTarget)target, (OpenTK.Graphics.OpenGL.TextureParameterName)pname, param);
		}
		
		public void TexStorage2D(OGLEngine.Native.GLEnum target, int levels, OGLEngine.Native.GLEnum internalformat, int width, int height)
		{
			// Gives the texture immutable storage for all levels at once; later TexImage2D calls
			// that redefine it are rejected by OpenGL.
			Gl.TexStorage2D((OpenTK.Graphics.OpenGL.TextureTarget2d)target, levels, (OpenTK.Graphics.OpenGL.SizedInternalFormat)internalformat, width, height);
		}

		/// <summary>
		/// All Uniform calls write into the program most recently passed to UseProgram, not into a
		/// program given by argument.
		/// </summary>
		public void Uniform1(int location, int v0)
		{
			Gl.Uniform1(location, v0);
		}

		public void Uniform1(int location, float v0)
		{
			Gl.Uniform1(location, v0);
		}
		
		/// <summary>
		/// count is the number of array elements; value must hold count * components floats, for
		/// example count 2 for Uniform3 means 6 floats.
		/// </summary>
		public void Uniform1(int location, int count, float[] value)
		{
			Gl.Uniform1(location, count, value);
		}

		public void Uniform2(int location, float v0, float v1)
		{
			Gl.Uniform2(location, v0, v1);
		}

		public void Uniform2(int location, int count, float[] value)
		{
			Gl.Uniform2(location, count, value);
		}

		public void Uniform3(int location, float v0, float v1, float v2)
		{
			Gl.Uniform3(location, v0, v1, v2);
		}

		public void Uniform3(int location, int count, float[] value)
		{
			Gl.Uniform3(location, count, value);
		}

		public void Uniform4(int location, float v0, float v1, float v2, float v3)
		{
			Gl.Uniform4(location, v0, v1, v2, v3);
		}

		public void Uniform4(int location, int count, float[] value)
		{
			Gl.Uniform4(location, count, value);
		}

		/// <summary>
		/// count is the number of matrices; one 4x4 matrix for UniformMatrix4 needs 16 floats, and
		/// transpose false reads them column-major.
		/// </summary>
		public void UniformMatrix2(int location, int count, bool transpose, float[] value)
		{
			Gl.UniformMatrix2(location, count, transpose, value);
		}
		
		public void UniformMatrix3(int location, int count, bool transpose, float[] value)
		{
			Gl.UniformMatrix3(location, count, transpose, value);
		}

		public void UniformMatrix4(int location, int count, bool transpose, float[] value)
		{
			Gl.UniformMatrix4(location, count, transpose, value);
		}

		public void UseProgram(int program)
		{
			Gl.UseProgram(program);
		}

		public void VertexAttribPointer(int index, int size, OGLEngine.Native.GLEnum type, bool normalized, int stride, int offset)
		{
			// stride and offset are in bytes into the buffer bound to ARRAY_BUFFER at call time. A
			// stride of 0 means tightly packed; for example, a float3 position followed by a
			// float2 uv has stride 20 and a uv offset of 12.
			Gl.VertexAttribPointer(index, size, (OpenTK.Graphics.OpenGL.VertexAttribPointerType)type, normalized, stride, offset);
		}
		
		public void Viewport(int x, int y, int width, int height)
		{
			// Maps normalized device coordinates to window pixels; it usually has to follow any
			// resize or framebuffer change.
			Gl.Viewport(x, y, width, height);
		}
	}
}
