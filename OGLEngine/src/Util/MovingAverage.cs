/*
 * Keeps the last windowSize values in a ring buffer and averages the whole window lazily through a
 * BufferedValue, so slots not yet filled count as 0. With a window of 4, adding 8 once gives an
 * average of 2.
 */
namespace OGLEngine.Util
{
	public class MovingAverage
	{
		private readonly double[] values;
		private readonly BufferedValue<double> average;

		private int pos;

		public double Value
		{
			get { return average.Value; }
		}

		public float ValueF
		{
			get { return (float) average.Value; }
		}

		/// <summary>
		/// A window size of 0 makes the first AddValue throw, because there is no slot to write.
		/// </summary>
		public MovingAverage(int windowSize = 1)
		{
			values  = new double[windowSize];
			average = new BufferedValue<double>(0, 0, ComputeAverage);
			
			for(int i = 0; i < values.Length; i++)
				values[i] = 0;
		}

		public MovingAverage AddValue(double newValue)
		{
			values[pos] = newValue;
			// The write position wraps, so the oldest value is overwritten next.
			pos = (pos + 1) % values.Length;

			average.Invalidate();
			
			return this;
		}

		private void ComputeAverage(ref double value)
		{
			value = 0;
			
			foreach(double val in values)
				value += val;
			
			value /= values.Length;
		}
	}
}
