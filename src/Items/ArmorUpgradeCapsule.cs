using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using Trashman.Common;

namespace Trashman.Items
{
    /// <summary>
    /// The capsule holding the prototype suit, placed in the stage for a player still in the
    /// damaged suit. Touching it upgrades the armour, which also saves the checkpoint beside it.
    /// </summary>
    public class ArmorUpgradeCapsule : SpriteObject
    {
        private static ArmorUpgradeCapsule _instance;

        public static ArmorUpgradeCapsule Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ArmorUpgradeCapsule();
                return _instance;
            }
        }

        private ArmorUpgradeCapsule()
        {
            _sprite = new Sprite();
            _sprite.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/ITM/armor_capsule", "PlayScreen");
            _sprite.ScaleX = 4f;
            _sprite.ScaleY = 8f;
            _sprite.SetCollision(new AxisAlignedRectangle(4f, 8f));
        }

        /// <summary>
        /// Stands at the checkpoint that Player.UpgradeArmor saves.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            _sprite.Position = new Vector3(1760f, 748f, -2f);
            SpriteManager.AddSprite(_sprite);
            ShapeManager.AddAxisAlignedRectangle(_sprite.CollisionAxisAlignedRectangle);
            _sprite.CollisionAxisAlignedRectangle.Visible = false;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            ShapeManager.Remove(_sprite.CollisionAxisAlignedRectangle);
            _instance = null;
        }

        public override void Update()
        {
            if (_sprite.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle))
            {
                GameSetting.CurrentPlayer.UpgradeArmor();
                AudioManager.PlaySound("success");
                ProcessManager.RemoveProcess(this);
            }
        }
    }
}
