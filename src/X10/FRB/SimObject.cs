namespace X10.FRB
{
    /// <summary>
    /// An object of the game world that can be hit and destroyed. Each one gets its own ID when it
    /// is made.
    /// </summary>
    public abstract class SimObject
    {
        private static ulong _lastID;
        private readonly ulong _id = ++_lastID;

        public ulong ID { get { return _id; } }

        public virtual void Destroy()
        {
        }
    }
}
