/*
 * Turns accelerometer readings into a debounced shake event. Each reading is scaled to multiples
 * of gravity, and Shaked fires when the vector's length passes the threshold and the previous
 * shake is far enough back.
 */
using System;
using Android.Hardware;

namespace Seldavex.Mobile
{
	/// <summary>
	/// Raises Shaked when the accelerometer reads more than ShakeThreshold times gravity, at most
	/// once per ShakeIntervalMs.
	/// </summary>
	public class ShakeDetector : Java.Lang.Object, ISensorEventListener
	{
		private const float ShakeThreshold = 2.7f;
		private const int ShakeIntervalMs = 500;

		private DateTime lastShake = DateTime.MinValue;

		public event Action<object> Shaked;

		public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
		{
		}

		public void OnSensorChanged(SensorEvent e)
		{
			var values = e.Values;
			var x = values[0] / SensorManager.GravityEarth;
			var y = values[1] / SensorManager.GravityEarth;
			var z = values[2] / SensorManager.GravityEarth;

			// A device at rest reads about 1; readings of 20, 0 and 9.81 give about 2.27, which is
			// ignored.
			if (Math.Sqrt(x * x + y * y + z * z) <= ShakeThreshold)
			{
				return;
			}

			var now = DateTime.UtcNow;
			if ((now - this.lastShake).TotalMilliseconds < ShakeIntervalMs)
			{
				return;
			}

			this.lastShake = now;
			this.Shaked?.Invoke(this);
		}
	}
}
