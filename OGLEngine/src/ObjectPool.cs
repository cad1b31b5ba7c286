/*
 * Keeps a growing array of preallocated objects and hands them out in order. GetObject returns the
 * next slot and doubles the array when it is full. Reset rewinds the counter so the same instances
 * are handed out again. The indexer and the enumerator expose only the first Size slots.
 */
using System.Collections;
using System.Collections.Generic;

namespace OGLEngine
{
    public class ObjectPool<T> : IEnumerable<T> where T : new()
    {
        private T[] pool = new T[] { new T() };
        private int pos;
        private readonly ObjectReseter reseter;

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public T this[int index] {
            get
            {
                if (index >= 0 && index < pos)
                {
                    return pool[index];
                }
                else
                {
                    throw new System.IndexOutOfRangeException("Index is out of range");
                }
            }
        }

        public int Size => pos;

        public delegate void ObjectReseter(T obj);

        public ObjectPool(ObjectReseter reseter = null)
        {
            this.reseter = reseter;
        }

        public void FreeObject(T obj)
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < pos; i++)
            {
                yield return pool[i];
            }
        }

        public T GetObject()
        {
            // When every slot is in use, the pool doubles. For example, with one slot in use the
            // array grows to two, keeps the old instance and fills index 1 with a new T.
            if (pos == pool.Length)
            {
                var oldpool = pool;
                pool = new T[2 * oldpool.Length];
                oldpool.CopyTo(pool, 0);
                for (var i = oldpool.Length; i < pool.Length; ++i)
                {
                    pool[i] = new T();
                }
            }

            var obj = pool[pos++];
            // The optional reseter runs on each object handed out. This matters after Reset,
            // because reused slots still hold their earlier state.
            reseter?.Invoke(obj);
            return obj;
        }

        public void Reset()
        {
            pos = 0;
        }
    }
}
