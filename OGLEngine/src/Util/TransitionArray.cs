/*
 * Groups values under one or several Transition objects. With separate set to true, each value
 * gets its own Transition, so changing one value restarts only that one. Otherwise a single
 * multi-value Transition holds them all, and changing any element restarts every element from its
 * current value. The indexer hides which layout is in use.
 */
using System;
using static OGLEngine.Math.Functions;

namespace OGLEngine.Util
{
	public class TransitionArray : IDisposable
	{
		private readonly Transition[] transitions;
		
		public double this[int index]
		{
			// In the single layout the index selects an element inside transitions[0]; in the
			// separate layout it selects a whole Transition.
			get { return transitions.Length == 1 ? transitions[0][index] : transitions[index].Value; }
			set
			{
				if(transitions.Length == 1)
					transitions[0][index] = value;
				else
					transitions[index].Value = value;
			}
		}
		
		public double Duration
		{
			// This reads only the first transition, which is valid because the setter writes the
			// same duration to each one.
			get { return transitions[0].Duration; }
			set
			{
				foreach(Transition t in transitions)
					t.Duration = value;
			}
		}

		public TransitionArray(Engine engine, double duration, bool separate, Gradient1D gradient, params double[] initValues)
			: this(engine, duration, initValues, separate, gradient) { }

		public TransitionArray(Engine engine, double duration, double[] initValues, bool separate = false, Gradient1D gradient = null)
		{
			if(separate)
			{
				// Each separate transition receives the same gradient object and is registered
				// with the engine on its own.
				transitions = new Transition[initValues.Length];
			
				for(int i = 0; i < initValues.Length; i++)
					transitions[i] = new Transition(engine, duration, initValues[i], gradient);
			}
			else
			{
				transitions = new Transition[1];
				transitions[0] = new Transition(engine, duration, initValues, gradient);
			}
		}
		
		public void Abort()
		{
			foreach(Transition t in transitions)
				t.Abort();
		}
			
		public void CompleteInstantly()
		{
			foreach(Transition t in transitions)
				t.CompleteInstantly();
		}

		public void Dispose()
		{
			foreach(Transition t in transitions)
				t.Dispose();
		}
	}
}
