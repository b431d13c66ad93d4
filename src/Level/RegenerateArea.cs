using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// A repair spot: the player gets one hit point back every tenth of a second while touching it.
    /// </summary>
    public class RegenerateArea : PolygonObject
    {
        const float RegenerateGap = 0.1f;

        protected float _regenerateTime;

        public RegenerateArea(ref Vector2 size, string name)
            : base(ref size, name)
        {
        }

        public override void Update()
        {
            base.Update();

            Player player = GameSetting.CurrentPlayer;
            if (player.HP < player.HPMax && ModelObject.PlayerTouches(Position, ScaleX + 1f, ScaleY + 1f))
            {
                _regenerateTime -= FlatRedBall.TimeManager.SecondDifference;
                if (_regenerateTime <= 0f)
                {
                    _regenerateTime = RegenerateGap;
                    player.UseRepairKit(1);
                    SoundLibrary.PlaySound(SoundFile.HPRefill);
                }
            }
        }
    }
}
