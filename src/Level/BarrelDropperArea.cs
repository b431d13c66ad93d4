/*
 * Keeps at most one barrel alive at a time. Each Update either looks after the live barrel or,
 * while the player stands inside the area, counts down to the next drop. The countdown pauses
 * while a barrel exists and while the player is outside.
 */
using Microsoft.Xna.Framework;
using FlatRedBall;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// While the player is inside the area, an explosive barrel falls from the drop position every
    /// dropGap seconds, one at a time; it blows up where it lands.
    /// </summary>
    public class BarrelDropperArea : PolygonObject
    {
        protected Vector3 _dropPosition;
        protected float _dropGap;
        protected float _dropTime;
        protected int _index;
        protected Barrel _barrel;

        public BarrelDropperArea(ref Vector2 size, ref Vector3 dropPosition, float dropGap, string name)
            : base(ref size, name)
        {
            _dropPosition = dropPosition;
            _dropGap = dropGap;
            // The timer starts full, so the first barrel falls a whole dropGap after the player
            // enters, not at once.
            _dropTime = dropGap;
        }

        public override void Update()
        {
            base.Update();

            // While a barrel exists, Update only watches it and returns early. The drop timer does
            // not run, and a new barrel waits until the old one is destroyed.
            if (_barrel != null)
            {
                // On its first collision the barrel is dealt damage equal to its own HP. The
                // Destroyed test keeps this from repeating.
                if (_barrel.IsCollide && !_barrel.Destroyed)
                    _barrel.ReceivedDamage(_barrel.HP);
                if (_barrel.Destroyed)
                    _barrel = null;
                return;
            }

            // Time spent outside the area is not counted, and the remaining time is kept, not
            // reset, when the player leaves.
            if (IsPointInside(ref GameSetting.CurrentPlayer.RootSprite.Position))
            {
                _dropTime -= TimeManager.SecondDifference;
                if (_dropTime <= 0f)
                {
                    // The timer is reloaded before the barrel is made, so the next drop waits a
                    // full gap after this barrel is gone.
                    _dropTime = _dropGap;
                    Vector2 size = new Vector2(12f, 12f);
                    // The counter keeps names unique within an area: an area named "A" makes
                    // "Abarrel0", then "Abarrel1".
                    _barrel = new Barrel(ref size, Name + "barrel" + _index++);
                    _barrel.CollideWithLevel = true;
                    _barrel.Create(ref _dropPosition, 40, false);
                    _barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    SpriteManager.AddDrawableBatch(_barrel);
                }
            }
        }
    }
}
