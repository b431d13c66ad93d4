using System;
using Microsoft.Xna.Framework;

namespace Trashman.Character
{
    /// <summary>
    /// Moves the player along a scripted jump while a boss scene has the state machine switched
    /// off: a curve from the start through a control point to the target, run by Update.
    /// </summary>
    public class PlayerMovement
    {
        private static PlayerMovement _instance;

        private Vector3 _start;
        private Vector3 _target;
        private Vector3 _control;
        private float _duration;
        private float _time;
        private bool _returnControl;
        private bool _jumping;

        /// <summary>
        /// Raised when a jump lands.
        /// </summary>
        public event Action onEndJumping;

        public static PlayerMovement GetInstance()
        {
            if (_instance == null)
                _instance = new PlayerMovement();
            return _instance;
        }

        /// <summary>
        /// Drops the instance together with whatever listens to its landing.
        /// </summary>
        public void RemoveInstance()
        {
            _instance = null;
        }

        /// <param name="tween">The control point of the curve; the jump passes below it.</param>
        /// <param name="returnControl">On landing the state machine and the player's input are switched back on.</param>
        public void Jump(Vector3 start, Vector3 target, Vector3 tween, float duration, bool returnControl)
        {
            _start = start;
            _target = target;
            _control = tween;
            _duration = duration;
            _returnControl = returnControl;
            _time = 0;
            _jumping = true;

            Player player = GameSetting.CurrentPlayer;
            player.RootSprite.Velocity = Vector3.Zero;
            player.RootSprite.Acceleration = Vector3.Zero;
            player.Cycle = false;
            player.SpriteRig.SetPose("jump_idle", 0);
        }

        public void Update(float secondDifference)
        {
            if (!_jumping)
                return;
            Player player = GameSetting.CurrentPlayer;
            _time += secondDifference;
            float t = Math.Min(_time / _duration, 1f);
            float u = 1f - t;
            player.RootSprite.Position = u * u * _start + 2f * u * t * _control + t * t * _target;
            player.RootSprite.Velocity = Vector3.Zero;
            if (t >= 0.5f && player.SpriteRig.CurrentChain != null && player.SpriteRig.CurrentChain.Name == "jump_idle")
                player.SpriteRig.SetPose("fall_idle", 0);
            if (t < 1f)
                return;

            _jumping = false;
            if (_returnControl)
            {
                player.EnableFSM = true;
                player.CanReceiveInput = true;
                player.FSM.ChangeState(State_Fall.GetInstance());
            }
            if (onEndJumping != null)
                onEndJumping();
        }
    }
}
