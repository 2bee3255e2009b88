/*
 * Base class for machine states: an integer id fixed at construction, plus empty virtual hooks for
 * enter, exit, idle ticks and language, audio and graphic refreshes that subclasses override.
 */
namespace Base
{
    public class State
    {
        protected int _id;
        public virtual int Id
        {
            get { return _id; }
        }

        public State(int id)
        {
            _id = id;
        }

        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void OnIdle()
        {
        }

        public virtual void OnRefreshLanguage()
        {
        }

        public virtual void OnRefreshAudio()
        {
        }

        public virtual void OnRefreshGraphic()
        {
        }
    }
}
