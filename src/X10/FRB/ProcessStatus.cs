namespace X10.FRB
{
    /// <summary>
    /// State of a process. The code names each of the three states several ways; the names of one
    /// state are aliases of one value.
    /// </summary>
    public enum ProcessStatus
    {
        Inactive, INACTIVE = Inactive, Unregistered = Inactive, Removed = Inactive, REMOVED = Inactive, Remove = Inactive, Removing = Inactive, ReadyToRemove = Inactive, Delete = Inactive, Destroyed = Inactive, Terminated = Inactive, Dead = Inactive, DEAD = Inactive, Zombie = Inactive,
        Running, RUNNING = Running, Run = Running, Active = Running, Alive = Running, InUse = Running, Register = Running, READY = Running,
        Paused, PAUSED = Paused, PAUSE = Paused, Pause = Paused, Pausing = Paused, Suspended = Paused,
    }
}
