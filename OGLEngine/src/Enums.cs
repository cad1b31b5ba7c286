using System;

namespace OGLEngine
{
	/// <summary>
	/// Specifies how the texture is to be aligned compared to the grid.
	/// </summary>
	public enum Alignment
	{
		/// <summary> Texture is aligned to the left/top of the grid. </summary>
		MINIMUM = 0,

		/// <summary> Texture is centered within the grid. </summary>
		CENTER = 1,

		/// <summary> Texture is aligned with the right/bottom of the grid. </summary>
		MAXIMUM = 2,
	}

	/// <summary>
	/// Describes specific channel(s) within a color.
	/// </summary>
	[Flags]
	public enum ColorChannel : uint
	{
		/// <summary> Red color channel. </summary>
		RED = 1,

		/// <summary> Green color channel. </summary>
		GREEN = 2,

		/// <summary> Blue color channel. </summary>
		BLUE = 4,

		/// <summary> Alpha color channel. </summary>
		ALPHA = 8,
	}

	/// <summary>
	/// Describes a direction (X, Y, or Z) with a sign (+ or -).
	/// Suitable for specifying a face of a box.
	/// </summary>
	public enum Direction : uint
	{
		/// <summary> Face of the -X direction. </summary>
		X_NEG = 0,

		/// <summary> Face of the X direction. </summary>
		X_POS = 1,

		/// <summary> Face of the -Y direction. </summary>
		Y_NEG = 2,

		/// <summary> Face of the Y direction. </summary>
		Y_POS = 3,

		/// <summary> Face of the -Z direction. </summary>
		Z_NEG = 4,

		/// <summary> Face of the Z direction. </summary>
		Z_POS = 5,
	}

	/// <summary>
	/// Describes the type of an entity.
	/// </summary>
	public enum EntityType
	{
		/// <summary> No type. Not suitable for any rendering or purpose. </summary>
		NONE = 0,

		/// <summary> Opaque model, which can be lit. </summary>
		MODEL_SOLID = 1,
	
		/// <summary> Transparent model, which can be lit. </summary>
		MODEL_TRANSPARENT = 2,

		/// <summary> Unidirectional ambient light. </summary>
		LIGHT_AMBIENT = 3,

		/// <summary> Unidirectional direct (parallel) light. </summary>
		LIGHT_PARALLEL = 4,

		/// <summary> Light emitted radially from a point. </summary>
		LIGHT_POINT = 5,

		/// <summary> Defines the perspective of a scene. </summary>
		CAMERA = 6,
	}

	/// <summary>
	/// Describes capabilities of an OpenGL implementation.
	/// </summary>
	public enum GLType
	{
		/// <summary> Desktop OpenGL implementation. </summary>
		DESKTOP = 0,

		/// <summary> Embedded OpenGL implementation (ES). </summary>
		EMBEDDED = 1,
	}

    /// <summary>
	/// Interface for task processors.
	/// Task processors are used to execute arbitrary code
	/// with a certain logic by way of the engine.
	/// </summary>
	public interface ITaskProcessor
	{
		/// <summary>
		/// Adds a task to the managed queue.
		/// This method is thread-safe.
		/// </summary>
		/// <param name="task">Action thah describes the task</param>
		void AddTask(Action task);

		/// <summary> Executes tasks in queue. </summary>
		void Run();
	}

	/// <summary>
	/// Describes the apparent relation in viewing direction between two models.
	/// </summary>
	enum Relation
	{
		/// <summary> The first model is not behind the second model at all. </summary>
		NO_RELATION = 0,

		/// <summary> The first model is behind the second model. </summary>
		A_BEHIND_B = 1,

		/// <summary> The second model is behind the first model. </summary>
		B_BEHIND_A = 2,

		/// <summary> Not enough facts have been gathered to say for sure. </summary>
		UNKNOWN = 3,
	}

	/// <summary>
	/// Describes a usable OpenGL shader.
	/// </summary>
	enum Shaders
	{
		/// <summary> No shader. </summary>
		NONE = 0,

		/// <summary> Light shader. </summary>
		LIGHT = 1,

		/// <summary> Fixed color shader. </summary>
		FIXED_COLOR = 2,

		/// <summary> Hit test shader. </summary>
		HITTEST = 3,
	}

	/// <summary>
	/// Describes how the bytes of a multiple-byte pixel are ordered.
	/// The canonically used ordering is RGBA.
	/// </summary>
	public enum TexturePixelFormat : uint
	{
		/// <summary> Red - green - blue. </summary>
		RGB = 0,

		/// <summary> Blue - green - red. </summary>
		BGR = 1,

		/// <summary> Red - green - blue - alpha. </summary>
		RGBA = 2,

		/// <summary> Blue - green - red - alpha. </summary>
		BGRA = 3,

		/// <summary> Alpha - red - green - blue. </summary>
		ARGB = 4,

		/// <summary> Alpha - blue - green - red. </summary>
		ABGR = 5,
	}
}
