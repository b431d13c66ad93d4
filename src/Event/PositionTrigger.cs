/*
 * Turns a rectangle shape into a region that watches the current player's collision rectangle and
 * raises touch, hold and leave events. Both constructors size the rectangle and register it with
 * the EventDispatcher. One places it at a position, and the other attaches it to a parent object.
 * Notify compares the current overlap with the latched _stillCollide flag to choose which event to
 * raise, passing the args array set through the matching write-only property. A OnceExist trigger
 * deactivates and disposes itself once the player leaves. Dispose removes it from the shape
 * manager, the dispatcher and the loader's dictionary.
 */
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using FlatRedBall;
using System.Collections.Generic;

namespace Trashman.Event
{
    public class PositionTrigger : AxisAlignedRectangle, ISubjectable, System.IDisposable
    {
        #region delegate
        //create a delegate
        public delegate void TriggerHandler(object sender, params object[] args);

        //declare event
        public event TriggerHandler onTouch;
        public event TriggerHandler onHold;
        public event TriggerHandler onLeave;
        #endregion

        private bool _activate=false;
        /// <summary>
        /// These arrays are handed to the matching handlers as args and stay null until their
        /// setters run, so a handler can receive a null args.
        /// </summary>
        private object[] _onTouchArgs;
        private object[] _onHoldArgs;
        private object[] _onLeaveArgs;
        private string _name;
        private List<TriggerEvent> _eventList;
        /// <summary>
        /// True if the player overlapped on the previous active Notify; this edge flag separates a
        /// first touch from a hold.
        /// </summary>
        private bool _stillCollide = false;
        private TriggerType _type;

        public PositionTrigger(string name,
            TriggerType type,
            Vector2 size,Vector3 position)
        {
            //initial variable
            _name = name;
            // FlatRedBall rectangle scales are half-extents, so size gives half-width and
            // half-height.
            this.ScaleX = size.X;
            this.ScaleY = size.Y;
            this.Position = position;
            this.Color = new Microsoft.Xna.Framework.Color(255, 0, 0);     //red

            EventDispatcher.GetInstance().Post(this);//add to dispatcher
            _activate = true;
            _type = type;
        }
        public PositionTrigger(string name,
            TriggerType type,
            Vector2 size, FlatRedBall.PositionedObject parent)
        {
            //initial variable
            _name = name;
            this.ScaleX = size.X;
            this.ScaleY = size.Y;
            // Unlike the other constructor, the position comes from the parent and the color is
            // left at its default.
            this.AttachTo(parent, false);

            EventDispatcher.GetInstance().Post(this);//add to dispatcher
            _activate = true;
            _type = type;
        }
        public void Notify()  //call by Dispatcher
        {
            if (_activate)
            {
                // Example: overlap on three calls and none on the fourth raises onTouch, onHold,
                // onHold, then onLeave.
                bool collde = CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle);
                if (collde)
                {
                    if (!_stillCollide)
                    {
                        _stillCollide = true;
                        if (onTouch != null)
                        {
                            onTouch(this, _onTouchArgs);
                        }
                    }
                    else
                    {
                        if (onHold != null)
                        {
                            onHold(this, _onHoldArgs);
                        }
                    }
                }
                else
                {
                    if (_stillCollide)
                    {
                        _stillCollide = false;
                        if (onLeave != null)
                        {
                            onLeave(this, _onLeaveArgs);
                        }

                        // Only OnceExist removes itself, and only after the player leaves;
                        // AlwaysExist keeps running here.
                        switch (_type)
                        {
                            case TriggerType.AlwaysExist:
                                break;
                            case TriggerType.OnceExist:
                                // Clearing _activate makes any later Notify call do nothing.
                                _activate = false;
                                Dispose();
                                break;
                        }

                    }
                    _stillCollide = false;
                }
            }
        }
        
        #region setter getter
        /// <summary>
        /// Setting false pauses Notify without resetting _stillCollide, so after re-activation an
        /// ongoing overlap continues as a hold, not a new touch.
        /// </summary>
        public bool Activate
        {
            set { _activate = value; }
        }
        public string Name
        {
            get { return _name; }
        }
        public List<TriggerEvent> EventList
        {
            get
            {
                return _eventList;
            }
            set
            {
                _eventList = value;
            }
        }

        public object[] OnTouchArgs
        {
            set { _onTouchArgs = value; }
        }
        public object[] OnHoldArgs
        {
            set { _onHoldArgs = value; }
        }
        public object[] OnLeaveArgs
        {
            set { _onLeaveArgs = value; }
        }
        /// <summary>
        /// Returns the state latched by the last active Notify, not a fresh collision test.
        /// </summary>
        public bool Collide
        {
            get { return _stillCollide; }
        }
        public TriggerType Type
        {
            get { return _type; }
        }
        #endregion
        #region Arguments

        /// <summary>
        /// Raises the event directly without touching _stillCollide or the OnceExist removal, so a
        /// later Notify still follows its own state.
        /// </summary>
        public void Touch()
        {
            if (onTouch != null)
            {
                onTouch(this, _onTouchArgs);
            }
        }
        public void Leave()
        {
            if (onLeave != null)
            {
                onLeave(this, _onLeaveArgs);
            }
        }


        #endregion



        /// <summary>
        /// The dictionary entry removed is the one stored under this trigger's Name.
        /// </summary>
        public void Dispose()
        {
            ShapeManager.Remove(this);
            EventDispatcher.GetInstance().Remove(this);
            PositionTriggerLoader.GetInstance().PositionTriggerDict.Remove(this.Name);
        }
    }
}
