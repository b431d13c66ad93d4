/*
 * Keeps one shared set of position triggers for the stage, keyed by trigger name. LoadTrigger must
 * run first: it creates the triggers, adds them to the shape manager and records the event names
 * each one wants. LoadEvent then looks those names up in the event file, turns each handler name
 * into a delegate and subscribes it with its arguments. Clear disposes every trigger, which also
 * empties the dictionary.
 */
using System;
using System.Collections.Generic;
using FlatRedBall.IO;
using FlatRedBall.Math.Geometry;
using Trashman.Character;
using Trashman.Cinematic;
using Trashman.Screens;
using Trashman.Xml;

namespace Trashman.Event
{
    /// <summary>
    /// Builds a stage's position triggers from its trigger file and binds the events they name,
    /// read from its event file, to the handlers of the screen, camera, enemy factory and player.
    /// </summary>
    public class PositionTriggerLoader
    {
        private static PositionTriggerLoader _instance;
        /// <summary>
        /// Keyed by trigger name. LoadEvent only binds the triggers already here.
        /// </summary>
        private Dictionary<string, PositionTrigger> _positionTriggerDict;

        private PositionTriggerLoader()
        {
            _positionTriggerDict = new Dictionary<string, PositionTrigger>();
        }

        public static PositionTriggerLoader GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PositionTriggerLoader();
            }
            return _instance;
        }

        public Dictionary<string, PositionTrigger> PositionTriggerDict
        {
            get { return _positionTriggerDict; }
        }

        /// <summary>
        /// Each trigger keeps the names of its touch, hold and leave events until LoadEvent binds
        /// them.
        /// </summary>
        public void LoadTrigger(string triggerFile)
        {
            // The whole trigger file is deserialized at once. A trigger whose Event entry is
            // missing throws NullReferenceException at the save.Event reads below.
            PositionTriggerSaveList saveList = (PositionTriggerSaveList)FileManager.XmlDeserialize(
                Helper.GetXmlSerializer(typeof(PositionTriggerSaveList)), triggerFile);
            foreach (PositionTriggerSave save in saveList.PositionTriggerSaves)
            {
                PositionTrigger trigger = new PositionTrigger(save.Name, save.Type, save.Size.ToVector2(), save.Position.ToVector3());
                trigger.EventList = new List<TriggerEvent>();
                AddTriggerEvent(trigger, TriggerEventType.OnTouch, save.Event.OnTouch);
                AddTriggerEvent(trigger, TriggerEventType.OnHold, save.Event.OnHold);
                AddTriggerEvent(trigger, TriggerEventType.OnLeave, save.Event.OnLeave);
                ShapeManager.AddAxisAlignedRectangle(trigger);
                // The indexer replaces an existing entry, so a repeated trigger name keeps the
                // last trigger instead of throwing.
                _positionTriggerDict[save.Name] = trigger;
            }
        }

        private void AddTriggerEvent(PositionTrigger trigger, TriggerEventType type, string eventName)
        {
            // A null name means the trigger has no event of that kind, so the list holds only the
            // kinds that were given.
            if (eventName != null)
            {
                // TriggerEvent is a struct, since its fields can be set on an unassigned local.
                // The list therefore holds its own copy.
                TriggerEvent triggerEvent;
                triggerEvent.Type = type;
                triggerEvent.EventName = eventName;
                trigger.EventList.Add(triggerEvent);
            }
        }

        /// <summary>
        /// An event with no arguments gets an empty array, since handlers such as EventLightOut
        /// read args.Length.
        /// </summary>
        public void LoadEvent(string eventFile, Screen screen)
        {
            EventSaveList saveList = (EventSaveList)FileManager.XmlDeserialize(
                Helper.GetXmlSerializer(typeof(EventSaveList)), eventFile);
            Dictionary<string, EventSave> eventDict = new Dictionary<string, EventSave>();
            foreach (EventSave eventSave in saveList.EventSaves)
            {
                // Add throws ArgumentException when two events share a name.
                eventDict.Add(eventSave.Name, eventSave);
            }

            foreach (PositionTrigger trigger in _positionTriggerDict.Values)
            {
                foreach (TriggerEvent triggerEvent in trigger.EventList)
                {
                    // The indexer throws KeyNotFoundException when a trigger names an event
                    // missing from the event file. Triggers bound before it stay bound.
                    EventSave eventSave = eventDict[triggerEvent.EventName];
                    PositionTrigger.TriggerHandler handler = GetHandler(eventSave.Handler, screen);
                    // Each binding gets its own array built from the saved argument list.
                    object[] args = (eventSave.Arguments == null) ? new object[0] : eventSave.Arguments.ToArray();
                    switch (triggerEvent.Type)
                    {
                        case TriggerEventType.OnTouch:
                            // += adds to any handler already subscribed, while the argument array
                            // is replaced. Calling LoadEvent twice on the same triggers therefore
                            // runs each handler twice with the latest arguments.
                            trigger.onTouch += handler;
                            trigger.OnTouchArgs = args;
                            break;
                        case TriggerEventType.OnHold:
                            trigger.onHold += handler;
                            trigger.OnHoldArgs = args;
                            break;
                        case TriggerEventType.OnLeave:
                            trigger.onLeave += handler;
                            trigger.OnLeaveArgs = args;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a delegate bound to the instance that is current at this call, such as the
        /// active camera or player. A later change of GameSetting.ActiveCamera does not move the
        /// binding. An unknown name throws and stops LoadEvent part way.
        /// </summary>
        private PositionTrigger.TriggerHandler GetHandler(string handlerName, Screen screen)
        {
            switch (handlerName)
            {
                case "EventStageClear":
                    return screen.EventStageClear;
                case "EventCheckPointReach":
                    return screen.EventCheckPointReach;
                case "EventInvokeCrushingWall":
                    return screen.EventInvokeCrushingWall;
                case "EventLockCamera":
                    return GameSetting.ActiveCamera.EventLockCamera;
                case "EventLockCamera2way":
                    return GameSetting.ActiveCamera.EventLockCamera2way;
                case "StartAmbushEvent":
                    return EnemyFactory.GetInstance().StartAmbushEvent;
                case "EventLightOut":
                    return GameSetting.CurrentPlayer.EventLightOut;
                case "EventLightIn":
                    return GameSetting.CurrentPlayer.EventLightIn;
                case "EventBossZytronWalker":
                    return Director.GetInstance().EventBossZytronWalker;
                case "EventBossGoliath":
                    return Director.GetInstance().EventBossGoliath;
                case "EventBossZytronGunner":
                    return Director.GetInstance().EventBossZytronGunner;
                case "EventBossCarrion":
                    return Director.GetInstance().EventBossCarrion;
                case "EventBossPrimeGuardian":
                    return Director.GetInstance().EventBossPrimeGuardian;
                case "EventBossTheCore":
                    return Director.GetInstance().EventBossTheCore;
                case "EventLV5Unlock":
                    return Director.GetInstance().EventLV5Unlock;
                default:
                    throw new ArgumentException("Unknown event handler " + handlerName);
            }
        }

        /// <summary>
        /// Dispose takes each trigger out of the shape manager, the dispatcher and this dictionary.
        /// </summary>
        public void Clear()
        {
            // The values are copied into a list first, because Dispose removes each trigger from
            // _positionTriggerDict. Enumerating the live Values while it changes would throw.
            foreach (PositionTrigger trigger in new List<PositionTrigger>(_positionTriggerDict.Values))
            {
                trigger.Dispose();
            }
        }
    }
}
