/*
 * Exception the engine throws for scene rule violations, such as a duplicate name or a camera
 * instanced twice.
 */
using System;

namespace OGLEngine
{
	public class EngineException : Exception
	{
		public EngineException(string msg) : base(msg) { }
	}
}
