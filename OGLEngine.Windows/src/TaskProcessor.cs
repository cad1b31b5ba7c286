/*
 * Collects actions from any thread in a concurrent queue; Run executes them in FIFO order on its
 * caller's thread until the queue is empty.
 */
using System;
using System.Collections.Concurrent;

namespace OGLEngine.Windows
{
	public sealed class TaskProcessor : ITaskProcessor
	{
		private readonly ConcurrentQueue<Action> tasks = new ConcurrentQueue<Action>();

		public void AddTask(Action task)
		{
			tasks.Enqueue(task);
		}

		public void Run()
		{
			while (true)
			{
				Action task;
				tasks.TryDequeue(out task);

				if (task == null)
				{
					return;
				}
				
				task();
			}
		}
	}
}
