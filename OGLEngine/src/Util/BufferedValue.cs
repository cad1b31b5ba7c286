/*
 * Caches a value that is recomputed on demand: Invalidate marks it stale, and the next read runs
 * the updater once on the stored value. ValueCopy also pushes the fresh value into a second slot
 * through the assigner, if one is given.
 */
namespace OGLEngine.Util
{
	public sealed class BufferedValue<T>
	{
		public delegate void Updater(ref T value);
		
		public delegate void Assigner(ref T src, ref T dst);

		private T value;
		private T valueCopy;
		private Updater update;
		private Assigner assign;

		/// <summary>
		/// This starts as true so that the first read runs the updater.
		/// </summary>
		private bool changed = true;

		public T Value
		{
			get
			{
				CheckForUpdate();
				return value;
			}
		}

		public T ValueCopy
		{
			get
			{
				CheckForUpdate();
				
				// Without an assigner, the copy stays whatever was passed to the constructor.
				if(assign != null)
					assign(ref value, ref valueCopy);
				
				return valueCopy;
			}
		}

		public BufferedValue(T value, T valueCopy, Updater update,  Assigner assign = null)
		{
			this.value     = value;
			this.valueCopy = valueCopy;
			this.update    = update;
			this.assign    = assign;
		}

		public void Invalidate()
		{
			changed = true;
		}

		private void CheckForUpdate()
		{
			if(!changed)
				return;
			
			update(ref value);
			
			changed = false;
		}
	}
}
