/*
 * Keeps states keyed by id and tracks one current state. RegisterState and UnregisterState update
 * the dictionary and rebuild a snapshot of its keys. ChangeState calls Exit on the old state
 * before Enter on the new one. OnIdle reaches only the current state, while the three refresh
 * calls walk every registered state through the key snapshot.
 */
using System.Collections.Generic;

namespace Base
{
    public class StateMachine
    {
        public int CurStateId;
        public State CurState;

        private IDictionary<int, State> _states = new Dictionary<int, State>();
        /// <summary>
        /// Null until the first RegisterState call, so the refresh methods need at least one
        /// registration before they run.
        /// </summary>
        private List<int> _statesKeys;

        public StateMachine()
        {
        }

        public void RegisterState(State state)
        {
            // A null state or an id already present is ignored, so the first state registered
            // under an id keeps it.
            if (state == null || _states.ContainsKey(state.Id))
            {
                return;
            }

            _states[state.Id] = state;

            _statesKeys = new List<int>(_states.Keys);
        }

        public void UnregisterState(int stateId)
        {
            if (_states.ContainsKey(stateId))
            {
                _states.Remove(stateId);

                _statesKeys = new List<int>(_states.Keys);
            }
        }

        public void ChangeState(int stateId)
        {
            // An unknown id leaves the current state untouched and calls neither Exit nor Enter;
            // changing to the current id runs Exit then Enter on that same state.
            if (_states.ContainsKey(stateId) && _states[stateId] != null)
            {
                if (CurState != null)
                {
                    CurState.Exit();
                }

                CurState = _states[stateId];
                CurStateId = stateId;

                if (CurState != null)
                {
                    CurState.Enter();
                }
            }
        }

        public State GetState(int stateId)
        {
            if (_states.ContainsKey(stateId))
            {
                return _states[stateId];
            }

            return null;
        }

        public virtual void OnIdle()
        {
            if (CurState != null)
            {
                CurState.OnIdle();
            }
        }

        public virtual void OnRefreshLanguage()
        {
            for (int i = 0; i < _statesKeys.Count; i++)
            {
                _states[_statesKeys[i]].OnRefreshLanguage();
            }
        }

        public virtual void OnRefreshAudio()
        {
            for (int i = 0; i < _statesKeys.Count; i++)
            {
                _states[_statesKeys[i]].OnRefreshAudio();
            }
        }

        public virtual void OnRefreshGraphic()
        {
            for (int i = 0; i < _statesKeys.Count; i++)
            {
                _states[_statesKeys[i]].OnRefreshGraphic();
            }
        }
    }
}
