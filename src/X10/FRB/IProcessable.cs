namespace X10.FRB
{
    /// <summary>
    /// An object run by the ProcessManager: registered with an ID on the frame after it is added,
    /// then updated every frame (PausedUpdate while the game is paused) until it is removed.
    /// </summary>
    public interface IProcessable
    {
        int ProcessID { get; }
        ProcessStatus Status { get; }
        void OnRegister(int processID);
        void OnPause();
        void OnResume();
        void OnRemove();
        void Update();
        void PausedUpdate();
    }
}
