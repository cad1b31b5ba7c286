/*
 * Loads textures and models from files and saves models to files. The async variants do the file
 * work on a new thread and queue the final step to an ITaskProcessor, so that step runs wherever
 * the processor's Run is called. Images are read through System.Drawing into a tightly packed RGB
 * or RGBA byte array. The lower-cased file extension selects the model worker and the texture
 * invert flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using OGLEngine.Loader;
using OGLEngine.Native;

// Avoid namespace ambiguity
using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;

namespace OGLEngine.Windows
{
	public abstract class Util
	{
		/// <summary>
		/// Only Bitmap formats in this set produce 4-byte RGBA pixels; every other format is read
		/// as 3-byte RGB and its alpha is dropped.
		/// </summary>
		private static readonly ISet<PixelFormat> alphaFormats = new HashSet<PixelFormat>();
		/// <summary>
		/// Extensions matched here set SetData's X and Y invert flags respectively; only png is
		/// listed in either set.
		/// </summary>
		private static readonly ISet<string> invertXFormats = new HashSet<string>();
		private static readonly ISet<string> invertYFormats = new HashSet<string>();
		
		public static readonly IGLProvider GL = new GLProvider();

		static Util()
		{
			alphaFormats.Add(PixelFormat.Format16bppArgb1555);
			alphaFormats.Add(PixelFormat.Format32bppArgb);
			alphaFormats.Add(PixelFormat.Format32bppPArgb);
			alphaFormats.Add(PixelFormat.Format64bppArgb);
			alphaFormats.Add(PixelFormat.Format64bppPArgb);
			
			invertXFormats.Add("png");

			invertYFormats.Add("png");
		}
		
		private static Texture CreateTexture(string fileName, Texture texture)
		{
			string fileExtension = GetFileExtension(fileName);

			using (Bitmap bm = new Bitmap(fileName))
			{
				bool alpha = alphaFormats.Contains(bm.PixelFormat);
				int pixelSize = alpha ? 4 : 3;
				
				byte[] pixels = new byte[bm.Height * bm.Width * pixelSize];
				int index;

				// i is the row (y) and j is the column (x), so pixels are stored row by row from
				// the bitmap's top row.
				for (int i = 0; i < bm.Height; i++)
				{
					for (int j = 0; j < bm.Width; j++)
					{
						Color color = bm.GetPixel(j, i);

						// For example, in a 10-pixel-wide RGB image, row 2 and column 3 start at
						// (2 * 10 + 3) * 3 = 69.
						index = (i * bm.Width + j) * pixelSize;
						pixels[index] = color.R;
						pixels[index + 1] = color.G;
						pixels[index + 2] = color.B;

						if (alpha)
						{
							pixels[index + 3] = color.A;
						}
					}
				}
				
				return texture.SetData(
					bm.Width, bm.Height, pixels,
					alpha ? TexturePixelFormat.RGBA : TexturePixelFormat.RGB,
					invertXFormats.Contains(fileExtension),
					invertYFormats.Contains(fileExtension),
					true
				);
			}
		}

		private static string GetFileExtension(string fileName)
		{
			int indexOf = fileName.LastIndexOf('.');
			if (indexOf == -1)
			{
				throw new EngineException("File extension is missing");
			}
			
			// The text after the last dot, lower-cased: "Tex.PNG" gives "png". A dot that appears
			// only in a directory name, as in "a.b/file", gives "b/file".
			return fileName.Substring(indexOf + 1).ToLower();
		}

		private static IModelWorker GetModelWorker(string fileName)
		{
			IModelWorker worker = ModelLoader.GetWorkerByExtension(GetFileExtension(fileName));
			if (worker == null)
			{
				throw new EngineException("Unknown file extension");
			}
			
			return worker;
		}

		private static ModelNode LoadModel(string fileName, IModelWorker worker)
		{
			ModelNode mn;
			// FileMode.Open throws if the file does not exist; the stream is closed once the
			// worker has returned.
			using (FileStream fs = new FileStream(fileName, FileMode.Open))
			{
				mn = worker.LoadModel(fs);
			}
			
			return mn;
		}
		
		public static Texture CreateTexture(string fileName)
		{
			// Fills the pixel data and calls Create on the calling thread in one step.
			return CreateTexture(fileName, new Texture()).Create();
		}

		/// <summary>
		/// The texture is returned at once, before its data is read. Create runs only after the
		/// thread has queued it and tp.Run is then called.
		/// </summary>
		public static Texture CreateTextureAsync(string fileName, ITaskProcessor tp)
		{
			Texture texture = new Texture();
			new Thread(delegate ()
			{
				CreateTexture(fileName, texture);
				tp.AddTask(delegate ()
				{
					texture.Create();
				});
			}).Start();

			return texture;
		}

		public static ModelNode LoadModel(string fileName)
		{
			return LoadModel(fileName, GetModelWorker(fileName));
		}

		public static void LoadModelAsync(string fileName, ITaskProcessor tp, Action<ModelNode> callback)
		{
			// The worker is looked up on the caller's thread, so an unknown or missing extension
			// throws here before any thread starts.
			IModelWorker worker = GetModelWorker(fileName);
			new Thread(delegate ()
			{
				ModelNode mn = LoadModel(fileName, worker);
				tp.AddTask(delegate ()
				{
					callback(mn);
				});
			}).Start();
		}

		/// <summary>
		/// Same as LoadModelAsync, but the thread is returned unstarted and the caller must Start
		/// it.
		/// </summary>
		public static Thread LoadModelAsyncThread(string fileName, ITaskProcessor tp, Action<ModelNode> callback)
		{
			IModelWorker worker = GetModelWorker(fileName);
			return new Thread(delegate ()
			{
				ModelNode mn = LoadModel(fileName, worker);
				tp.AddTask(delegate ()
				{
					callback(mn);
				});
			});
		}

		public static void SaveModel(ModelNode model, string fileName)
		{
			// FileMode.Create creates or truncates the file before the worker is looked up, so an
			// unknown extension still leaves an empty file behind.
			using (FileStream fs = new FileStream(fileName, FileMode.Create))
			{
				GetModelWorker(fileName).SaveModel(model, fs);
			}
		}
	}
}
