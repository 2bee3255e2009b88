using System;

namespace Base
{
    /// <summary>
    /// One step of a TaskManager queue. The task is finished when it sets Request.IsDone.
    /// </summary>
    public class Task
    {
        protected bool _start;

        public AsyncRequest Request { get; private set; }

        public Task()
        {
            Request = new AsyncRequest();
        }

        public virtual void Start()
        {
            _start = true;
        }

        public virtual void Update()
        {
        }

        public virtual void Stop()
        {
            _start = false;
        }
    }

    /// <summary>
    /// Runs its callback when started and is done at once.
    /// </summary>
    public class CallbackTask : Task
    {
        private Action<AsyncResult> _callback;
        private AsyncResult _result = new AsyncResult();

        public CallbackTask(Action<AsyncResult> callback, object state)
        {
            _callback = callback;
            _result.AsyncState = state;
        }

        public override void Start()
        {
            base.Start();
            Request.Progress = 1f;
            Request.IsDone = true;
            if (_callback != null)
            {
                _callback(_result);
            }
        }
    }
}
