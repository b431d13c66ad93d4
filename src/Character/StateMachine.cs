namespace Trashman.Character
{
    /// <summary>
    /// One state of a StateMachine. A state holds no data of its owner, so one instance can serve
    /// every owner.
    /// </summary>
    public abstract class State<T>
    {
        private string _name;

        /// <summary>
        /// The state's name, which is also the prefix of the owner's poses for it.
        /// </summary>
        public string Name { get { return _name; } }

        protected State(string name)
        {
            _name = name;
        }

        public virtual void Enter(T owner)
        {
        }

        /// <summary>
        /// Runs once a frame while the state is current.
        /// </summary>
        public virtual void Execute(T owner)
        {
        }

        public virtual void Exit(T owner)
        {
        }

        /// <summary>
        /// The machine is being switched off while this state is current; it leaves nothing
        /// running that the state would have stopped itself.
        /// </summary>
        public virtual void Disable(T owner)
        {
        }
    }

    /// <summary>
    /// Runs the current state of its owner and switches between states, leaving the old one and
    /// entering the new one.
    /// </summary>
    public class StateMachine<T>
    {
        private T _owner;
        private State<T> _currentState;

        public State<T> CurrentState { get { return _currentState; } }

        public StateMachine(T owner)
        {
            _owner = owner;
        }

        public void ChangeState(State<T> newState)
        {
            if (_currentState != null)
                _currentState.Exit(_owner);
            _currentState = newState;
            _currentState.Enter(_owner);
        }

        public void Update()
        {
            if (_currentState != null)
                _currentState.Execute(_owner);
        }
    }
}
