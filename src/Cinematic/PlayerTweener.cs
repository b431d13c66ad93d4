using Microsoft.Xna.Framework;
using Trashman.Character;

namespace Trashman.Cinematic
{
    /// <summary>
    /// Moves the player to a set position over a set time, after a delay, in a scene that has
    /// taken control of the player; then calls back. The values are given by name: "Position"
    /// (Vector3) is reached by a straight move, "PlayedAnimation" (string) is the pose shown.
    /// </summary>
    public class PlayerTweener
    {
        private Player _player;
        private Vector3 _start;
        private Vector3 _target;
        private bool _moving;
        private string _animation;
        private float _delay;
        private float _duration;
        private float _time;
        private TweenCallBack _callBack;
        private bool _running;

        public void Tween(Player player, string[] properties, object[] values, float delay, float duration, TweenCallBack callBack)
        {
            _player = player;
            _moving = false;
            _animation = null;
            for (int i = 0; i < properties.Length; ++i)
            {
                if (properties[i] == "Position")
                {
                    _moving = true;
                    _target = (Vector3)values[i];
                }
                else if (properties[i] == "PlayedAnimation")
                {
                    _animation = (string)values[i];
                }
            }
            _delay = delay;
            _duration = duration;
            _callBack = callBack;
            _time = 0;
            _running = true;
        }

        public void Update()
        {
            if (!_running)
                return;
            float before = _time;
            _time += FlatRedBall.TimeManager.SecondDifference;
            if (_time < _delay)
                return;
            if (before < _delay || before == 0)
            {
                // The move starts from wherever the player is when the delay ends.
                _start = _player.RootSprite.Position;
                if (_animation != null)
                    _player.SpriteRig.SetPose(_animation, 0);
            }
            float t = (_duration > 0) ? System.Math.Min((_time - _delay) / _duration, 1f) : 1f;
            if (_moving)
                _player.RootSprite.Position = Vector3.Lerp(_start, _target, t);
            if (t < 1f)
                return;

            _running = false;
            if (_callBack != null)
                _callBack();
        }
    }
}
