namespace OGLEngine.Math
{
    /// <summary>
    /// This class contains static mathematical functions that operate with floats or doubles.
    /// Although a lot of them ar provided on the float level both are available because of the target-portable nature of this project.
    /// </summary>
    public sealed class Functions
    {
        /// <summary>
        /// Generic 1D gradient delegate, accepting a position of x
        /// </summary>
        public delegate double Gradient1D(double x);

        /// <summary>
        /// Generic 2D gradient delegate, accepting a position of x and y
        /// </summary>
        public delegate double Gradient2D(double x, double y);

        /// <summary>
        /// Generic 3D gradient delegate, accepting a position of x, y and z
        /// </summary>
        public delegate double Gradient3D(double x, double y, double z);

        /// <summary>
        /// Clamps a value to keep it in a specified range
        /// </summary>
        /// <param name="value">The value that has to be clamped</param>
        /// <param name="min">The lower value limit</param>
        /// <param name="max">The upper value limit</param>
        /// <returns>A value in the specified range [min, max]</returns>
        public static float Clamp(float value, float min, float max)
        {
            // A NaN value fails both comparisons and is returned unchanged.
            if (value < min)
                return min;
            else if (value > max)
                return max;

            return value;
        }

        /// <summary>
        /// Maps a value from a source to a specified destination range [dstMin, dstMax].
        /// </summary>
        /// <param name="value">A value within the range of [srcMin, srcMax]</param>
        /// <returns>A value within the specified destination range</returns>
        public static float Map(float value, float srcMin, float srcMax, float dstMin, float dstMax)
        {
            // The result is not clamped, so values outside the source range map outside the
            // destination range. Map(5, 0, 10, 0, 1) = 0.5. Equal srcMin and srcMax divide by zero
            // and give infinity or NaN, not an exception.
            return ((dstMax - dstMin) * (value - srcMin)) / (srcMax - srcMin) + dstMin;
        }

        /// <summary>
        /// <para>Mixes two values referring to a given weight.</para>
        /// <para>If weight is 0.0 value1 will be returned</para>
        /// <para>If weight is 1.0 value2 will be returned</para>
        /// </summary>
        public static float Mix(float value1, float value2, float weight)
        {
            // The weight is not clamped, so weights outside [0, 1] extrapolate. Mix(2, 4, 0.25) =
            // 2.5.
            return (1.0f - weight) * value1 + weight * value2;
        }

        public static double LinearGradient  (double x) { return x; }
        /// <summary>
        /// 3x² - 2x³ is 0 at 0, 0.5 at 0.5 and 1 at 1, with zero slope at both ends. At 0.25 it
        /// gives 0.15625.
        /// </summary>
        public static double SmoothGradient  (double x) { return 3 * x * x - 2 * x * x * x; }
        /// <summary>
        /// Exactly 0.5 already yields 1.
        /// </summary>
        public static double BinaryGradient  (double x) { return x < .5 ? 0 : 1; }
    }
}
