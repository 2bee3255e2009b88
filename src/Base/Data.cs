namespace Base
{
    /// <summary>
    /// Model data keyed by an int id. Notify tells the mediators that observe this id.
    /// </summary>
    public class Data
    {
        protected int _id;
        public int Id
        {
            get { return _id; }
        }

        public Data(int id)
        {
            _id = id;
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnUnregister()
        {
        }

        public void Notify()
        {
            Framework.View.Notify(_id);
        }
    }
}
