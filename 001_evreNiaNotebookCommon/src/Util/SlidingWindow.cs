using System.Collections.Generic;
using System.Linq;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// Keeps the last N readings; Average is 0 while empty.
    /// </summary>
    public class SlidingWindow
    {
        private readonly Queue<double> _values = new Queue<double>();
        private readonly int _size;

        public SlidingWindow(int size)
        {
            _size = size;
        }

        public double Average
        {
            get { lock (_values) return _values.Count == 0 ? 0d : _values.Average(); }
        }

        public void Add(double value)
        {
            lock (_values)
            {
                _values.Enqueue(value);
                while (_values.Count > _size) _values.Dequeue();
            }
        }

        public void Clear()
        {
            lock (_values) _values.Clear();
        }
    }
}
