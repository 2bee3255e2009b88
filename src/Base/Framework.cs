/*
 * Keeps the shared model and view. The model stores data objects by id. When a data object
 * notifies, the view calls each mediator whose observed ids include that id. Init swaps in fresh
 * instances, so objects registered earlier can no longer be reached through Framework.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Holds the model and the view. Init starts both over empty.
    /// </summary>
    public static class Framework
    {
        public static Model Model { get; private set; } = new Model();
        public static View View { get; private set; } = new View();

        /// <summary>
        /// The replaced instances' data and mediators get no OnUnregister calls.
        /// </summary>
        public static void Init()
        {
            Model = new Model();
            View = new View();
        }
    }

    public class Model
    {
        private Dictionary<int, Data> _datas = new Dictionary<int, Data>();

        public void RegisterData(Data data)
        {
            // A duplicate id is ignored, so the data registered first stays.
            if (_datas.ContainsKey(data.Id))
            {
                return;
            }

            _datas[data.Id] = data;
            data.OnRegister();
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Data GetData(int dataID)
        {
            Data data;
            _datas.TryGetValue(dataID, out data);
            return data;
        }
    }

    public class View
    {
        private List<Mediator> _mediators = new List<Mediator>();

        public void RegisterMediator(Mediator mediator)
        {
            // A duplicate mediator id is ignored, keeping the first mediator, and OnRegister is
            // not called again.
            if (_mediators.Exists(m => m.Id == mediator.Id))
            {
                return;
            }

            _mediators.Add(mediator);
            mediator.OnRegister();
        }

        public void UnregisterMediator(int mediatorID)
        {
            Mediator mediator = _mediators.Find(m => m.Id == mediatorID);
            if (mediator != null)
            {
                _mediators.Remove(mediator);
                mediator.OnUnregister();
            }
        }

        internal void Notify(int dataID)
        {
            // A snapshot, so a mediator may register or unregister others while being notified.
            List<Mediator> mediators = new List<Mediator>(_mediators);
            for (int i = 0; i < mediators.Count; i++)
            {
                // ObserveDataIDs is called afresh for each notification, so a mediator can change
                // what it observes between notifications.
                if (mediators[i].ObserveDataIDs().Contains(dataID))
                {
                    mediators[i].OnNotified(dataID);
                }
            }
        }
    }
}
