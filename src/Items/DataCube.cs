using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using Trashman.Common;
using Trashman.ParticleEffects;
using Trashman.Profile;
using Trashman.UI;

namespace Trashman.Items
{
    /// <summary>
    /// A data cube waiting in the level. Touching it adds it to the profile's data, whose id is
    /// the cube's DataCubeType, and to the menu's data list. It hangs where it is dropped unless
    /// it is set to collide with the level, in which case it falls onto the ground.
    /// </summary>
    public class DataCube : SpriteObject
    {
        private DataCubeType _type;
        private bool _saveOnPick;

        /// <param name="saveOnPick">The profile is saved as soon as the cube is picked, as for a
        /// boss's cube; otherwise the cube is kept from the next checkpoint on.</param>
        public DataCube(DataCubeType type, bool saveOnPick)
        {
            _type = type;
            _saveOnPick = saveOnPick;
            _sprite = new Sprite();
            _sprite.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/ITM/datacube", "PlayScreen");
            _sprite.ScaleX = 2f;
            _sprite.ScaleY = 2f;
            _sprite.SetCollision(new AxisAlignedRectangle(2f, 2f));
        }

        public void Drop(ref Vector3 position)
        {
            _sprite.Position = position;
            ProcessManager.AddProcess(this);
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            SpriteManager.AddSprite(_sprite);
            ShapeManager.AddAxisAlignedRectangle(_sprite.CollisionAxisAlignedRectangle);
            _sprite.CollisionAxisAlignedRectangle.Visible = false;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            ShapeManager.Remove(_sprite.CollisionAxisAlignedRectangle);
        }

        public override void Update()
        {
            CheckLevelCollision();
            if (_sprite.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle))
            {
                UserProfile profile = GameSetting.CurrentProfile;
                if (!profile.AcquiredData.Contains((int)_type))
                    profile.AcquiredData.Add((int)_type);
                GameMenuUI.GetInstance().AcquireDataCube(_type);
                if (_saveOnPick)
                    ProfileManager.SaveProfile(profile);
                OnceEmitParticlePool.Instance.Emit(ref GameSetting.CurrentPlayer.RootSprite.Position, Direction.None, "ares_material_get");
                AudioManager.PlaySound("success");
                ProcessManager.RemoveProcess(this);
            }
        }
    }
}
