using System;
using OGLEngine.Math;
using OGLEngine.Native;

namespace OGLEngine.Entities
{
    /// <summary>
    /// Entity that renders into its own texture within a CameraGroup, or into the default
    /// framebuffer when it has no group.
    /// </summary>
    public sealed class Camera : Entity
    {
        public readonly CameraGroup Group;
        public readonly bool FixedTextureSize;
        public readonly bool LinearFiltering;
        public readonly Matrix4D Projection = new Matrix4D();

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Texture { get; private set; }

        private Camera(Engine engine, CameraGroup group, bool fixedTextureSize, bool linearFiltering)
            : base(EntityType.CAMERA, engine)
        {
            Group = group;
            FixedTextureSize = fixedTextureSize;
            LinearFiltering = linearFiltering;
            Initialize();
        }

        private Camera(Engine engine, string name, CameraGroup group, bool fixedTextureSize, bool linearFiltering)
            : base(EntityType.CAMERA, engine, name)
        {
            Group = group;
            FixedTextureSize = fixedTextureSize;
            LinearFiltering = linearFiltering;
            Initialize();
        }

        /// <summary>
        /// Joining the group claims a color attachment slot. Texture 0 means none is allocated yet,
        /// so the first UpdateTexture creates one.
        /// </summary>
        private void Initialize()
        {
            if (Group != null) Group.AddCamera(this);
            Texture = 0;
        }

        /// <summary>
        /// Binds the target and limits both viewport and scissor to the camera's rectangle, so
        /// draws and clears stay inside it. Width and Height are 0 until SetViewport is called.
        /// </summary>
        internal void Activate()
        {
            if (Group != null) Group.Activate(this);
            else Engine.GL.BindFramebuffer(GLEnum.FRAMEBUFFER, 0);
            Engine.GL.Viewport(X, Y, Width, Height);
            Engine.GL.Scissor(X, Y, Width, Height);
        }

        /// <summary>
        /// Returns true when a new texture object was created. Immutable storage cannot be resized,
        /// so fixed-size cameras get a fresh texture on every call; otherwise the existing texture
        /// is only reallocated.
        /// </summary>
        internal bool UpdateTexture(int newWidth, int newHeight)
        {
            var firstProcess = Texture == 0 || FixedTextureSize;
            if (firstProcess)
            {
                var filter = LinearFiltering ? (int) GLEnum.LINEAR : (int) GLEnum.NEAREST;
                Engine.GL.DeleteTexture(Texture);
                Texture = Engine.GL.GenTexture();
                Engine.GL.BindTexture(GLEnum.TEXTURE_2D, Texture);
                Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MIN_FILTER, filter);
                Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAG_FILTER, filter);
                Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_WRAP_S, 0x812F);
                Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_WRAP_T, 0x812F);
                // A single mip level, matching the one level allocated below.
                Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_BASE_LEVEL, 0);
                Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAX_LEVEL, 0);
            }
            else Engine.GL.BindTexture(GLEnum.TEXTURE_2D, Texture);
            if (FixedTextureSize) Engine.GL.TexStorage2D(GLEnum.TEXTURE_2D, 1, GLEnum.RGBA32F, newWidth, newHeight);
            else
            {
                // A zero data pointer allocates storage without uploading pixels.
                Engine.GL.TexImage2D(GLEnum.TEXTURE_2D, 0, GLEnum.RGBA32F, newWidth, newHeight, 0, GLEnum.RGBA,
                    GLEnum.FLOAT, IntPtr.Zero);
            }
            return firstProcess;
        }

        /// <summary>
        /// Creates a new camera without a renderbuffer.
        /// </summary>
        /// <param name="engine">Engine bound to</param>
        /// <param name="fixedTextureSize">Use immutable textures or not</param>
        /// <param name="linearFiltering">Use linear or nearest filtering</param>
        public Camera(Engine engine, bool fixedTextureSize = false, bool linearFiltering = false)
            : this(engine, null, fixedTextureSize, linearFiltering)
        {
        }

        /// <summary>
        /// Creates a new camera with a renderbuffer within group.
        /// </summary>
        /// <param name="group">Camera group to join</param>
        /// <param name="fixedTextureSize">Use immutable textures or not</param>
        /// <param name="linearFiltering">Use linear or nearest filtering</param>
        public Camera(CameraGroup group, bool fixedTextureSize = false, bool linearFiltering = false)
            : this(group.Engine, group, fixedTextureSize, linearFiltering)
        {
        }

        /// <summary>
        /// Creates a new named camera without a renderbuffer.
        /// </summary>
        /// <param name="name">Name of entity</param>
        /// <param name="engine">Engine bound to</param>
        /// <param name="fixedTextureSize">Use immutable textures or not</param>
        /// <param name="linearFiltering">Use linear or nearest filtering</param>
        public Camera(string name, Engine engine, bool fixedTextureSize = false, bool linearFiltering = false)
            : this(engine, name, null, fixedTextureSize, linearFiltering)
        {
        }

        /// <summary>
        /// Creates a new named camera with a renderbuffer within group.
        /// </summary>
        /// <param name="name">Name of entity</param>
        /// <param name="group">Camera group to join</param>
        /// <param name="fixedTextureSize">Use immutable textures or not</param>
        /// <param name="linearFiltering">Use linear or nearest filtering</param>
        public Camera(string name, CameraGroup group, bool fixedTextureSize = false, bool linearFiltering = false)
            : this(group.Engine, name, group, fixedTextureSize, linearFiltering)
        {
        }

        /// <summary>
        /// Sets how much space should be drawn in for group.
        /// This operation is about free as entity transforms modify new viewport.
        /// </summary>
        /// <param name="width">Rendered width</param>
        /// <param name="height">Rendered height</param>
        public void SetViewport(int width, int height)
        {
            // Keeps the current position and changes only the size.
            SetViewport(X, Y, width, height);
        }

        /// <summary>
        /// Sets how much space should be drawn in for group.
        /// This operation is about free as entity transforms modify new viewport.
        /// </summary>
        /// <param name="x">X position of rendering zone</param>
        /// <param name="y">Y position of rendering zone</param>
        /// <param name="width">Rendered width</param>
        /// <param name="height">Rendered height</param>
        public void SetViewport(int x, int y, int width, int height)
        {
            // Position may be any value, including negative; only the size must be positive.
            if (width <= 0) throw new ArgumentException("'width' must be greater than 0");
            if (height <= 0) throw new ArgumentException("'height' must be greater than 0");
            // Takes effect on the next Activate; the texture size is set separately by the group.
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
