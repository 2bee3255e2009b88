using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Runs queued tasks one at a time: Start, then Update each frame until the task's request is
    /// done, then the next one. Tasks added after Start, or after the queue emptied, run as well.
    /// </summary>
    public class TaskManager
    {
        public AsyncRequest Request { get; private set; }

        private List<Task> _tasks = new List<Task>();
        private Task _current;
        private bool _start;
        private int _finished;

        public TaskManager()
        {
            Request = new AsyncRequest();
        }

        public void AddTask(Task task)
        {
            // A task equal to one still queued (the running one included) is not added again.
            if (_tasks.Contains(task))
            {
                return;
            }

            // Progress counts the tasks added since the queue was last empty.
            if (_tasks.Count == 0)
            {
                _finished = 0;
            }

            _tasks.Add(task);
            Request.IsDone = false;
        }

        public void Start()
        {
            _start = true;
            Request.IsDone = _tasks.Count == 0;
        }

        public void Update()
        {
            if (!_start)
            {
                return;
            }

            while (_tasks.Count > 0)
            {
                Task task = _tasks[0];
                if (_current != task)
                {
                    _current = task;
                    task.Start();
                }
                else
                {
                    task.Update();
                }

                // A task may clear the queue from inside its own Start or Update.
                if (_current != task || !task.Request.IsDone)
                {
                    break;
                }

                _tasks.RemoveAt(0);
                _current = null;
                _finished++;
            }

            Request.IsDone = _tasks.Count == 0;
        }

        public void ClearTasks()
        {
            List<Task> tasks = new List<Task>(_tasks);
            _tasks.Clear();
            _current = null;
            _finished = 0;
            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].Stop();
            }

            if (_start)
            {
                Request.IsDone = true;
            }
        }

        /// <summary>
        /// Finished tasks plus the running one's progress, over the tasks added since the queue
        /// was last empty; 0 when nothing was added.
        /// </summary>
        public float GetCurTaskProgress()
        {
            int total = _finished + _tasks.Count;
            if (total == 0)
            {
                return 0f;
            }

            float current = _current != null ? _current.Request.Progress : 0f;
            return (_finished + current) / total;
        }
    }
}
