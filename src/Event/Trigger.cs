/*
 * Trigger lifetime kinds, the touch phase that fires an event, and a struct pairing that phase
 * with an event name.
 */
using System;
using FlatRedBall.Graphics.Particle;

namespace Trashman.Event
{
    public enum TriggerType 
    {
        AlwaysExist,
        OnceExist
    }

    public enum TriggerEventType 
    {
        OnTouch,
        OnHold,
        OnLeave,
    }

    public struct TriggerEvent {
        /// <summary>
        /// Type of EventType
        /// </summary>
        public TriggerEventType Type;
        public string EventName;
    }
}
