using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using Trashman.Collision;
using Trashman.Common;

namespace Trashman.Level
{
    /// <summary>
    /// While the player is inside the area, breakable boxes fall one a second from the drop
    /// position, until maxBox of them are unbroken. A box becomes solid once it lands.
    /// </summary>
    public class BoxDropperArea : PolygonObject
    {
        const float DropGap = 1f;

        protected Vector3 _dropPosition;
        protected int _maxBox;
        protected float _dropTime;
        protected int _index;
        protected List<BreakableObject> _falling;
        protected List<BreakableObject> _boxes;

        public BoxDropperArea(ref Vector2 size, ref Vector3 dropPosition, int maxBox, string name)
            : base(ref size, name)
        {
            _dropPosition = dropPosition;
            _maxBox = maxBox;
            _falling = new List<BreakableObject>();
            _boxes = new List<BreakableObject>();
        }

        public override void Update()
        {
            base.Update();

            // A landed box stops falling and joins the level collision; it keeps its place until
            // it is broken.
            for (int i = _falling.Count - 1; i >= 0; i--)
            {
                if (_falling[i].IsCollide || _falling[i].Destroyed)
                {
                    if (!_falling[i].Destroyed)
                    {
                        _falling[i].CollideWithLevel = false;
                        _falling[i].Velocity = Vector3.Zero;
                        _falling[i].Acceleration = Vector3.Zero;
                        CollisionData.AddRectangle(_falling[i]);
                    }
                    _falling.RemoveAt(i);
                }
            }
            _boxes.RemoveAll(box => box.Destroyed);

            if (_boxes.Count < _maxBox && IsPointInside(ref GameSetting.CurrentPlayer.RootSprite.Position))
            {
                _dropTime -= TimeManager.SecondDifference;
                if (_dropTime <= 0f)
                {
                    _dropTime = DropGap;
                    _boxes.Add(Drop());
                }
            }
        }

        private BreakableObject Drop()
        {
            Vector2 size = new Vector2(12f, 12f);
            BreakableObject box = new BreakableObject(ref size, Name + "box" + _index++);
            box.CollideWithLevel = true;
            box.Create(ref _dropPosition, 40, false);
            box.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
            SpriteManager.AddDrawableBatch(box);
            _falling.Add(box);
            return box;
        }
    }
}
