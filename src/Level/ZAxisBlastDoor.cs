/*
 * Blast door that opens by sinking along Z instead of sliding sideways. Open notifies observers
 * and, when the door is active, sets a negative Z velocity and a travel time for 32 units. Close
 * snaps the door 32 units below its origin and reuses Open with a negated velocity, so it rises
 * back. Update adds or removes the door's collision rectangle as it crosses Z -18.
 */
using System;
using Microsoft.Xna.Framework;
using FlatRedBall.Audio;
using Trashman.Common;
using Trashman.Collision;

namespace Trashman.Level
{
    public class ZAxisBlastDoor : BlastDoor
    {
        /// <summary>
        /// Passes Direction.None as the base direction argument, since movement here is along Z
        /// only.
        /// </summary>
        public ZAxisBlastDoor(ref Vector2 size, bool oneWayOpen, Direction openWay, float openVelocity, float openRange, string name)
            : base(ref size, Direction.None, oneWayOpen, openWay, openVelocity, openRange, name)
        {
        }

        public override void OnRegister(int processID)
        {
            // Collision counts as active at registration, so Update removes the rectangle once the
            // door sinks below -18.
            base.OnRegister(processID);
            _checkCollision = true;
        }

        public override void Open(float openVelocity)
        {
            // Observers are notified, and close is cleared, even when the door is inactive.
            Notify();
            if (_activate)
            {
                if (!close && !_firstFrameOpen)
                    AudioManager.PlaySound("door");

                ZVelocity = -openVelocity;
                // For example, openVelocity 16 gives _openTime 2 to cover 32 units.
                _openTime = 32f / Math.Abs(openVelocity);
            }
            close = false;
        }

        public override void Close(float closeVelocity)
        {
            close = true;
            // Starts from fully open depth. Open then gets -closeVelocity, making ZVelocity
            // positive, and skips the "door" sound because close is true.
            Z = _originPosition.Z - 32f;
            AudioManager.PlaySound("doorclose");
            Open(-closeVelocity);
        }

        public override void Update()
        {
            base.Update();

            // At exactly -18 neither branch runs, so the collision state stays as it was.
            if (_checkCollision && Z < -18f)
            {
                CollisionData.RemoveRectangle(this);
                _checkCollision = false;
            }
            else if (!_checkCollision && Z > -18f)
            {
                CollisionData.AddRectangle(this);
                _checkCollision = true;
            }
        }
    }
}
