/*
 * Plain field-only holders describe position triggers: a list of entries, each with a name,
 * trigger type, position, size and touch, hold and leave event names.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Trashman.Xml
{
    public class PositionTriggerSaveList
    {
        /// <summary>
        /// No initializer, so this stays null until assigned.
        /// </summary>
        public List<PositionTriggerSave> PositionTriggerSaves;
    }

    public class PositionTriggerSave
    {
        public PositionSave Position;

        public SizeSave Size;

        public EventNameSave Event;

        public string Name;

        public global::Trashman.Event.TriggerType Type;
    }

    public class EventNameSave
    {
        public string OnTouch;

        public string OnHold;

        public string OnLeave;
    }
}
