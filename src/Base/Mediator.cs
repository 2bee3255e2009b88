using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// View-side observer keyed by an int id; OnNotified is called for each data id it observes.
    /// </summary>
    public class Mediator
    {
        protected int _id;
        public int Id
        {
            get { return _id; }
        }

        public Mediator(int id)
        {
            _id = id;
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnUnregister()
        {
        }

        public virtual List<int> ObserveDataIDs()
        {
            return new List<int>();
        }

        public virtual void OnNotified(int dataID)
        {
        }
    }
}
