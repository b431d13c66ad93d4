using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Audio;
using Trashman.Common;
using Trashman.Weapons;

namespace Trashman.Level
{
    /// <summary>
    /// A stormy area: while the player is inside, a lightning bolt strikes a random spot of it
    /// every StrikeGap seconds.
    /// </summary>
    public class LightningBoltArea : PolygonObject
    {
        const float StrikeGap = 1.5f;

        protected float _strikeTime;

        public LightningBoltArea(ref Vector2 size, string name)
            : base(ref size, name)
        {
            _strikeTime = StrikeGap;
        }

        public override void Update()
        {
            base.Update();

            if (!IsPointInside(ref GameSetting.CurrentPlayer.RootSprite.Position))
                return;

            _strikeTime -= TimeManager.SecondDifference;
            if (_strikeTime <= 0f)
            {
                _strikeTime = StrikeGap;
                Vector3 position = Position;
                position.X += ((float)FlatRedBallServices.Random.NextDouble() * 2f - 1f) * ScaleX;
                new LightningBolt(position);
                AudioManager.PlaySound("thunder_close");
            }
        }
    }
}
