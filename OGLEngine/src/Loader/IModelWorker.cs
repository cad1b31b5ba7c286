using System.Collections.Generic;
using System.IO;

namespace OGLEngine.Loader
{
	/// <summary>
	/// Interface for classes that read and write models in a file format.
	/// </summary>
	public interface IModelWorker
	{
		/// <summary> File extensions handled by this worker. </summary>
		ICollection<string> FileExtensions { get; }

		/// <summary> Reads a model from the given stream. </summary>
		ModelNode LoadModel(Stream s);

		/// <summary> Writes the given model to the stream. </summary>
		void SaveModel(ModelNode model, Stream s);
	}
}
