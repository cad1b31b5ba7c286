using OGLEngine.Native;
using System;

namespace OGLEngine
{
    /// <summary>
    /// Represents a OpenGL texture object that contains a 2D image.
    /// </summary>
    public class Texture
    {
        /// <summary>
        /// Maps different pixel data types from RGB to other pixel formats
        /// values that are not present within the source data are set to zero
        /// </summary>
        static byte[,] formatMapping =
        {
            { 0, 1, 2, 0 },
            { 2, 1, 0, 0 },
            { 0, 1, 2, 3 },
            { 2, 1, 0, 3 },
            { 1, 2, 3, 0 },
            { 3, 2, 1, 0 }
        };

        /// <summary>
        /// Texture ID of this object, is zero when not set
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Indicates whether the data has an alpha channel
        /// </summary>
        public bool HasAlpha { get; private set; }

        /// <summary>
        /// Indicates whether the texture is initialized and ready to be used
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// Width in pixels
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Height in pixels
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// OpenGL format for correct internal storage
        /// </summary>
        GLEnum glFormat;

        /// <summary>
        /// New pixel data as RGB/RGBA with correct flipping
        /// </summary>
        byte[] pixelsOrdered;

        /// <summary>
        /// Construct an empty texture object
        /// </summary>
        public Texture()
        {
            // Zero marks "no GL texture", since OpenGL never hands out name 0.
            Id = 0;
            Ready = false;
        }

        /// <summary>
        /// Sets the texture data that contains the color values rgb(a) as pixels.
        /// Color values may be flipped in x or y direction.
        /// </summary>
        public Texture SetData(int width, int height, byte[] pixels, TexturePixelFormat format, bool invertX = false, bool invertY = false, bool mipmap = true)
        {
            // Ready is set only by Create, so SetData may be repeated before Create and each call
            // replaces the previous data.
            if (Ready)
                throw new EngineException("Texture data may only be set once");

            // Every format other than RGB and BGR is treated as having alpha. The source is read
            // with the same stride, so pixels must hold at least width * height * bytesPerPixel
            // bytes.
            HasAlpha = format != TexturePixelFormat.RGB && format != TexturePixelFormat.BGR;
            int bytesPerPixel = HasAlpha ? 4 : 3;
            // The row is picked by the enum's integer value, so TexturePixelFormat's order must
            // match the rows of formatMapping. mapping[v] is the byte within a source pixel that
            // becomes destination channel v, and only the first bytesPerPixel entries are used.
            byte[] mapping = new byte[] { formatMapping[(int)format, 0], formatMapping[(int)format, 1], formatMapping[(int)format, 2], formatMapping[(int)format, 3] };

            // init opengl and internal stuff
            glFormat = HasAlpha ? GLEnum.RGBA : GLEnum.RGB;
            pixelsOrdered = new byte[width * height * bytesPerPixel];

            // initialize width positions to support flipping
            int x = invertX ? width - 1 : 0;
            int xInc = invertX ? -1 : 1;

            // initialize height positions to support flipping
            int y = invertY ? height - 1 : 0;
            int yInc = invertY ? -1 : 1;
                        
            // copy pixel data with correct order
            int p, i;
            // h and w walk the destination in order, while hFlip and wFlip walk the source from
            // the opposite end when inverted. With width 4 and invertX, w 0 reads source column 3.
            for (int h = 0, hFlip = y; h < height; h++, hFlip += yInc)
                for (int w = 0, wFlip = x; w < width; w++, wFlip += xInc)
                {
                    p = (hFlip * width + wFlip) * bytesPerPixel;
                    i = (h * width + w) * bytesPerPixel;

                    for (int v = 0; v < bytesPerPixel; v++)                    
                        pixelsOrdered[i + v] = pixels[p + mapping[v]];                    
                }

            // save meta data
            Width = width;
            // Create reads Width and Height, so they must be set before uploading.
            Height = height;

            return this;
        }

        /// <summary>
        /// Sends the texture data to OpenGL for usage, generates needed mipmap buffers that are needed for bilinear and trilinear texture filter
        /// NOTE: this method should only be called within a OpenGL context
        /// </summary>
        public Texture Create()
        {
            // exit
            if (pixelsOrdered == null)
                throw new EngineException("Texture data is not set");

            // generate options
            Id = Engine.GL.GenTexture();
            // TexParameter and TexImage2D act on the currently bound texture, so binding must come
            // first.
            Engine.GL.BindTexture(GLEnum.TEXTURE_2D, Id);
            // LINEAR_MIPMAP_LINEAR samples mipmap levels, which exist only after GenerateMipmap
            // below.
            Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MIN_FILTER, (int)GLEnum.LINEAR_MIPMAP_LINEAR);
            Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAG_FILTER, (int)GLEnum.LINEAR);
            // Requests the largest anisotropy the driver reports.
            Engine.GL.TexParameter(GLEnum.TEXTURE_2D, GLEnum.TEXTURE_MAX_ANISOTROPY_EXT, Engine.GL.GetFloat(GLEnum.MAX_TEXTURE_MAX_ANISOTROPY_EXT));
            Engine.GL.TexImage2D<byte>(GLEnum.TEXTURE_2D, 0, glFormat, Width, Height, 0, glFormat, GLEnum.UNSIGNED_BYTE, pixelsOrdered);
            // Mipmaps are derived from level 0, so this must follow the upload.
            Engine.GL.GenerateMipmap(GLEnum.TEXTURE_2D);

            // reset data
            pixelsOrdered = null;
            // Dropping the pixel copy makes a second Create throw. Ready then makes SetData throw.
            Ready = true;

            return this;
        }
    }

    /// <summary>
    /// Implementation of a 1D texture that supports advanced initialization
    /// </summary>
    public class GradientTexture1D : Texture
    {
        /// <summary>
        /// Width of the 1D gradient image
        /// </summary>
        private readonly int width;

        /// <summary>
        /// Indicates whether this image should contain RGBA or RGB data
        /// </summary>
        private readonly bool hasAlpha;

        /// <summary>
        /// Array of pixel data as RGB/RGBA
        /// </summary>
        private readonly byte[] pixels;

        /// <summary>
        /// Creates a new empty 1D gradient image.
        /// </summary>
        /// <param name="width">Width of the image</param>
        /// <param name="hasAlpha">Image type RGB or RGBA</param>
        public GradientTexture1D(int width, bool hasAlpha = false)
        {
            this.width = width;
            this.hasAlpha = hasAlpha;
            // New arrays start zeroed, so channels never initialized stay 0, including alpha.
            this.pixels = new byte[width * (hasAlpha ? 4 : 3)];
        }

        /// <summary>
        /// Initialized the specified color channels to a constant value.
        /// </summary>
        public GradientTexture1D InitColorChannels(ColorChannel channels, double value)
        {
            // A constant gradient makes both inversion flags irrelevant.
            return InitColorChannels(channels, x => value, false, false);
        }

        /// <summary>
        /// Initializes the gradient image with a given gradient function.
        /// Specify whether the pixel value should be inverted (black|white = white|black)
        /// or the pixel position mirrored along the 1D-axis.
        /// </summary>
        /// <returns>The filled image data instance</returns>
        public GradientTexture1D InitColorChannels(ColorChannel channels, OGLEngine.Math.Functions.Gradient1D gradient, 
            bool invertPixelPos = false, bool invertPixelValue = false)
        {
            double pos, val;
            int bytesPerPixel = hasAlpha ? 4 : 3;

            // fill image
            for (var x = 0; x < width; x++)
            {
                // pos runs from 0 to 1 inclusive. With width 5 it takes 0, 0.25, 0.5, 0.75 and 1.
                pos = (double)x / (width - 1);
                val = gradient.Invoke(invertPixelPos ? 1 - pos : pos);
                // Gradients are expected to return values in [0, 1]. The scaled value is
                // truncated, not rounded, so 0.5 becomes 127 and SmoothGradient at 0.25 becomes
                // 39.
                var color = (byte)((invertPixelValue ? 1 - val : val) * 255);

                // Channel flags can be combined, and repeated calls overwrite only the selected
                // channels.
                if (channels.HasFlag(ColorChannel.RED))
                    pixels[x * bytesPerPixel] = color;

                if (channels.HasFlag(ColorChannel.GREEN))
                    pixels[x * bytesPerPixel + 1] = color;

                if (channels.HasFlag(ColorChannel.BLUE))
                    pixels[x * bytesPerPixel + 2] = color;

                // RGB images have no fourth byte, so ALPHA is ignored for them.
                if (channels.HasFlag(ColorChannel.ALPHA) && hasAlpha)
                    pixels[x * bytesPerPixel + 3] = color;
            }

            return this;
        }

        /// <summary>
        /// Finalizes the image and configures binary data to be sent to OpenGL
        /// </summary>
        public GradientTexture1D SetData()
        {
            // This passes height 1 and no flipping. The base SetData copies the data, and Create
            // still has to upload it.
            SetData(width, 1, pixels, hasAlpha ?
            TexturePixelFormat.RGBA : TexturePixelFormat.RGB, false, false);

            return this;
        }
    }
}
