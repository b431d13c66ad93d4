/*
 * Handles a large material pickup that lies on the ground until the player touches it. Drop places
 * it, resets its flags and registers it as a process, and OnRegister then adds its sprite and
 * collision box to the managers. The first Update summons a wink particle at its position.
 * Touching the player's collision rectangle runs Picked, which grants the reward; later updates
 * fade and grow the sprite, then remove the process.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using X10.FRB;
using FlatRedBall.Math.Geometry;
using FlatRedBall;
using Trashman.ParticleEffects;
using Trashman.Common;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using FlatRedBall.Audio;

namespace Trashman.Items
{
	// 큰 재화.
	public class LargeMaterial : SpriteObject
	{
		private bool _picked = false;
		private bool _summonedParticle = false;
		private MaterialType _type;
		private TimedEmitParticle _wink;

		public LargeMaterial(MaterialType type)
		{
			_sprite = new Sprite();
			// The instance animates from its own cloned copy of its type's chains.
			_sprite.AnimationChains = Material.GetLargeMaterialChain(type).Clone();
			_sprite.Animate = true;
			_sprite.CurrentChainIndex = 0;
			_sprite.CurrentFrameIndex = 0;
			_sprite.SetCollision(new AxisAlignedRectangle(4f, 4f));
			_sprite.ScaleX = 6f;
			_sprite.ScaleY = 6f;

			_type = type;

			TimedEmitParticlePool.Instance.LoadParticle("blue_wink", new Emitterblue_wink(), 1);
		}

		// 땅에 떨굼
		public void Drop(ref Vector3 position)
		{
			_sprite.Position = position;
			// Resetting both flags lets a reused instance summon a fresh wink and be picked again.
			_picked = false;
			_summonedParticle = false;

			ProcessManager.AddProcess(this);
		}

		// 집혔을 때
		public virtual void Picked()
		{
			_picked = true;
			// The wink was summoned on the first Update, before the collision check that calls
			// Picked.
			_wink.Destroy();
			OnceEmitParticlePool.Instance.Emit(ref GameSetting.CurrentPlayer.RootSprite.Position,
				Direction.None, "ares_material_get");

			AudioManager.PlaySound("success");

			// 실제 재화에 영향을 미치도록 함.
			Inventory.GetInstance().AddItem((ItemType)_type, 50);
			GameSetting.SCCollectedMaterial += 50;

			UI.ResourceUI.GetInstance().Show();
			GameSetting.CurrentPlayer.GainSP(20);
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
			_status = ProcessStatus.Destroyed;
			ShapeManager.Remove(_sprite.CollisionAxisAlignedRectangle);
			SpriteManager.RemoveSprite(_sprite);
		}

		public override void Update()
		{
			CheckLevelCollision();

			if (!_picked)
			{
				if (!_summonedParticle)
				{
					_summonedParticle = true;
					_wink = TimedEmitParticlePool.Instance.Summon("blue_wink", ref _sprite.Position, -1f);
				}
				if (_sprite.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle))
				{
					Picked();
				}
			}
			else
			{
				// A sprite at alpha 1 fades out in about 0.25 s, while its scale grows from 6 to
				// about 9.75.
				_sprite.Alpha -= TimeManager.SecondDifference * 4.0f;
				if (_sprite.Alpha <= 0.0)
				{
					ProcessManager.RemoveProcess(this);
				}

				_sprite.ScaleX += TimeManager.SecondDifference * 15.0f;
				_sprite.ScaleY += TimeManager.SecondDifference * 15.0f;
			}
		}
	}
}
