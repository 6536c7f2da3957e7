/*
 * A queue that runs its tasks one after another on a worker thread, in the order they were added
 * (the LCD library's downloads).
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace torveNex.Utils
{
    public class TaskData
    {
        public string Name { get; set; }

        /// <summary>A task not yet started; the queue starts it in its turn.</summary>
        public Task Tasks { get; set; }
    }

    public class TaskQueue
    {
        private readonly Queue<TaskData> _queue = new Queue<TaskData>();
        private bool _running;

        public void AddTaskAndRuning(TaskData taskData)
        {
            lock (_queue)
            {
                _queue.Enqueue(taskData);
                if (_running)
                    return;
                _running = true;
            }
            Task.Run(() => Run());
        }

        private void Run()
        {
            while (true)
            {
                TaskData next;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        _running = false;
                        return;
                    }
                    next = _queue.Dequeue();
                }
                try
                {
                    next.Tasks.Start();
                    next.Tasks.Wait();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
