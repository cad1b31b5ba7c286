/*
 * Keeps a registry from file extension to the worker that loads or saves that format. The static
 * constructor registers the built-in binary, STL and OBJ workers. Lookups lowercase the requested
 * extension. The class also offers two helpers for reading a whole stream as bytes or as UTF-8
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OGLEngine.Loader
{
    public static class ModelLoader
    {
        private static readonly IDictionary<string, IModelWorker> workers = new Dictionary<string, IModelWorker>();

        static ModelLoader()
        {
            RegisterModelWorker(new BinaryIndexedVertices());
            RegisterModelWorker(new STLInterface());
            RegisterModelWorker(new WavefrontObject());
        }

        /// <summary>
        /// Needs s.Length, so the stream must report its length. Reading stops when the array is
        /// full or Read returns 0. Bytes not reached stay zero.
        /// </summary>
        public static byte[] GetBytesFromStream(Stream s)
        {
            var array = new byte[s.Length];
            int offset = 0, read;
            while (offset < array.Length && (read = s.Read(array, offset, array.Length - offset)) > 0)
                offset += read;
            return array;
        }

        public static string GetStringFromStream(Stream s)
        {
            // Disposing the reader also closes s.
            using (var t = new StreamReader(s, Encoding.UTF8))
            {
                return t.ReadToEnd();
            }
        }

        public static IModelWorker GetWorkerByExtension(string extension)
        {
            IModelWorker worker;
            // Expects an extension without a dot, such as "obj". An unregistered extension returns
            // null.
            workers.TryGetValue(extension.ToLowerInvariant(), out worker);
            return worker;
        }

        public static void RegisterModelWorker(IModelWorker worker)
        {
            // A clash throws, but extensions added earlier in the same call stay registered.
            foreach (var extension in worker.FileExtensions)
                if (workers.ContainsKey(extension))
                    throw new EngineException($"File extension '{extension}' redefined");
                else workers.Add(extension, worker);
        }
    }
}
