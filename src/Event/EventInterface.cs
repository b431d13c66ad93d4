/*
 * Observer pair: subjects expose Notify, and observers register through Observe.
 */
using System;

namespace Trashman.Event
{
    public interface ISubjectable
    {
        void Notify();
    }

    public interface IObservable
    {
        void Observe(ISubjectable subject);
    }
}
