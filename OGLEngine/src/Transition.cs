/*
 * Animates one or more doubles from their values when a change was made toward new targets over a
 * duration. The engine drives it: the constructor registers the instance with the engine, Update
 * receives the current time, and Dispose unregisters it. Each Update blends old and new values
 * with the gradient of the elapsed fraction and snaps to the targets once the duration has passed.
 * For example, with old 0, new 10 and a gradient value of 0.5, the current value is 5.
 */
using System;
using static OGLEngine.Math.Functions;

namespace OGLEngine
{
	public sealed class Transition : IDisposable
	{
		private readonly Engine engine;
		private readonly Gradient1D gradient;

		private readonly int valueCount;
		private readonly double[] valueOld;
		private readonly double[] valueCur;
		private readonly double[] valueNew;
		
		private double tStart;
		private double tCurrent;
		private double duration;
		private double durationNew;

		private bool active;

		public double this[int index]
		{
			get { return valueCur[index]; }
			set
			{
				// Setting a value equal to the pending target does nothing, so reassigning the
				// same value does not restart the clock.
				if(value == valueNew[index])
					return;

				// Every element restarts from its current value, so a change in the middle of a
				// transition continues smoothly instead of jumping back.
				Array.Copy(valueCur, valueOld, valueCount);
				
				valueNew[index]   = value;
				// The start time is the time of the last Update and not a fresh clock reading.
				tStart            = tCurrent;
				// A new Duration takes effect only when the next change is made.
				duration          = durationNew;
				active            = true;
			}
		}
		
		public double Duration
		{
			get { return durationNew; }
			set { durationNew = value; }
		}
		
		public double Value
		{
			get { return valueCur[0]; }
			set { this[0] = value; }
		}

		public float ValueF
		{
			get { return (float) valueCur[0]; }
		}

		public Transition(Engine engine, double duration, double initValue, Gradient1D gradient = null)
			: this(engine, duration, gradient, new double[]{initValue}) { }
		
		public Transition(Engine engine, double duration, Gradient1D gradient, params double[] initValues)
			: this(engine, duration, initValues, gradient) { }

		public Transition(Engine engine, double duration, double[] initValues, Gradient1D gradient = null)
		{
			this.engine   = engine;
			this.gradient = gradient ?? new Gradient1D(LinearGradient);

			valueCount    = initValues.Length;
			valueOld      = new double[valueCount];
			valueCur      = new double[valueCount];
			valueNew      = new double[valueCount];
			
			this.duration = duration;
			durationNew   = duration;

			Array.Copy(initValues, valueCur, valueCount);
			Array.Copy(initValues, valueNew, valueCount);
			
			engine.AddTransition(this);
		}
		
		internal void Update(double time)
		{
			tCurrent = time;

			if(!active)
				return;
			
			double timePassed = (tCurrent - tStart);

			// A duration of 0 never takes this branch, so the change completes on the next Update.
			if(timePassed < duration)
			{
				double amount = gradient.Invoke(timePassed / duration);

				for(int i = 0; i < valueCount; i++)
					valueCur[i] = (1.0 - amount) * valueOld[i] + amount * valueNew[i];
			}
			else CompleteInstantly();
		}

		/// <summary>
		/// Abort freezes the current values but keeps the targets, so a later set is compared
		/// against the old target.
		/// </summary>
		public void Abort()
		{
			active = false;
		}
		
		public void CompleteInstantly()
		{
			Array.Copy(valueNew, valueCur, valueCount);
			
			active = false;
		}

		public void Dispose()
		{
			engine.RemoveTransition(this);
		}
	}
}
