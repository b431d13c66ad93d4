using System.Collections.Generic;

namespace Trashman.Event
{
    /// <summary>
    /// Holds the posted subjects (the position triggers) and notifies each of them once a frame.
    /// </summary>
    public class EventDispatcher
    {
        private static EventDispatcher _instance;
        private List<ISubjectable> _subjectList;

        private EventDispatcher()
        {
            _subjectList = new List<ISubjectable>();
        }

        public static EventDispatcher GetInstance()
        {
            if (_instance == null)
            {
                _instance = new EventDispatcher();
            }
            return _instance;
        }

        public void Post(ISubjectable subject)
        {
            _subjectList.Add(subject);
        }

        public void Remove(ISubjectable subject)
        {
            _subjectList.Remove(subject);
        }

        /// <summary>
        /// A subject may remove itself or others while it is notified, so a copy of the list is
        /// walked and a subject removed meanwhile is skipped.
        /// </summary>
        public void Notify()
        {
            foreach (ISubjectable subject in _subjectList.ToArray())
            {
                if (_subjectList.Contains(subject))
                {
                    subject.Notify();
                }
            }
        }
    }
}
