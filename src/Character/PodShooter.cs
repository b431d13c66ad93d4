/*
 * Defines a stationary pod enemy whose ProceedAI steps through idle, attack and reload: it waits
 * for the player to come within sight, plays its attack pose, fires a curving pair of shots as the
 * pose cycles, then waits out the reload. The shots of the latest volley are kept in _shots, so
 * the next volley or a fresh registration can clear them. LoadPrototype has to run before Init on
 * a pod with no rig, because Init clones the rig it stores.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;
using Trashman.Common;
using Trashman.Items;
using Trashman.ParticleEffects;
using Trashman.Weapons;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;

namespace Trashman.Character
{
    /// <summary>
    /// A pod that stays where it spawns and, while the player is in sight, fires pairs of shots
    /// that curve out one each way and meet where the player stood.
    /// </summary>
    public class PodShooter : Enemy
    {
        /// <summary>
        /// Shared by every pod; set by LoadPrototype and cloned for each instance.
        /// </summary>
        static SpriteRig _prototype;

        protected enum PodShooterState
        {
            Idle,
            Attack,
            Reload,
        }

        /// <summary>
        /// Time between volleys; a volley still flying when the next is fired is taken away.
        /// </summary>
        private const float _reloadTime = 2.5f;

        protected PodShooterState _state;
        protected float _reloadLeft;
        /// <summary>
        /// Holds only the volley fired last; at most two shots.
        /// </summary>
        protected List<PodShooterShot> _shots = new List<PodShooterShot>();

        #region Enemy implementations

        public override SpriteRig LoadPrototype()
        {
            // Also loads six pooled "pod_shot" particle emitters alongside the rig.
            _prototype = new SpriteENM_pod_shooter().ParseSpriteRig(Screens.PlayScreen.ContentManagerName);
            TimedEmitParticlePool.Instance.LoadParticle("pod_shot", new Emitterpod_shot(), 6);
            _prototype.Name = "PodShooter";
            return _prototype;
        }

        public override object Clone()
        {
            return new PodShooter();
        }

        public override void Init()
        {
            base.Init();
            // A rig that already exists is kept, so it is not cloned again.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();
            // Order matters: index 0 (Body) and index 1 (Gun) are attached by position just below.
            _partList = new List<PartDefinition>()
            {
                new PartDefinition("Body", 3.5f, 4.5f, 10, PartType.WeakPoint),
                new PartDefinition("Gun", 1.5f, 2.0f, 10, PartType.Guard),
            };
            // The collision box has the same 3.5 by 4.5 size as the Body part.
            _spriteRig.Root.SetCollision(new FlatRedBall.Math.Geometry.AxisAlignedRectangle(3.5f, 4.5f));
            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("gun_b"), false);

            _hp = 50;
            _hpMax = 50;
            // With zero move speed the pod never leaves its spawn point.
            _moveSpeed = 0;
            _hasDeadAnimation = true;
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            _spriteRig.SetPose("idle", 0);
            _state = PodShooterState.Idle;
            _shots.Clear();
            // Without a spawn description the pod falls back to a sight of 64 units.
            if (_spawnDescription == null)
                _sight = 64.0f;
        }

        public override void ProceedAI()
        {
            switch (_state)
            {
                // No reaction until CheckPlayerInRange reports the player within sight.
                case PodShooterState.Idle:
                    if (CheckPlayerInRange())
                    {
                        FacePlayer();
                        _spriteRig.SetPose("attack", 0);
                        _state = PodShooterState.Attack;
                    }
                    break;

                case PodShooterState.Attack:
                    // The volley leaves as the attack pose ends.
                    if (_spriteRig.JustCycled)
                    {
                        Shoot();
                        _reloadLeft = _reloadTime;
                        _spriteRig.SetPose("idle", 0);
                        _state = PodShooterState.Reload;
                    }
                    break;

                case PodShooterState.Reload:
                    _reloadLeft -= TimeManager.SecondDifference;
                    // Zero or below ends the reload; the next volley still needs the player in
                    // range.
                    if (_reloadLeft <= 0)
                        _state = PodShooterState.Idle;
                    break;
            }
        }

        private void FacePlayer()
        {
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
        }

        /// <summary>
        /// Both shots turn on a circle through the pod and the player, with a radius of three
        /// quarters of the distance, so each leaves about 42 degrees off the straight line.
        /// </summary>
        private void Shoot()
        {
            // A shot still flying from the previous volley is removed before the new pair is made.
            foreach (PodShooterShot old in _shots)
                old.Destroy();
            _shots.Clear();

            FacePlayer();
            Vector3 start = _spriteRig.Root.Position;
            Vector3 toPlayer = GameSetting.CurrentPlayer.RootSprite.Position - start;
            // Depth is dropped, so the distance and angle are measured in the screen plane.
            toPlayer.Z = 0;
            // A player standing on the pod still yields an 8-unit distance, so the circle's radius
            // never drops below 6.
            float distance = Math.Max(toPlayer.Length(), 8f);
            float radius = distance * 0.75f;
            float angle = (float)Math.Atan2(toPlayer.Y, toPlayer.X);
            // The ratio is always 1/1.5, or about 0.667, so the spread stays near 0.73 radians.
            // For a player 20 units away: radius 15, half the chord 10, and asin(10/15) gives the
            // same angle.
            float spread = (float)Math.Asin(distance / (2f * radius));
            // One shot sets off below the line to the player and the other above it, and the last
            // argument tells them apart.
            _shots.Add(new PodShooterShot(start, angle - spread, radius, true));
            _shots.Add(new PodShooterShot(start, angle + spread, radius, false));
        }

        public override void DropItem()
        {
            // Four small materials in a fan symmetric about the pod.
            Vector3 vel = new Vector3(-30.0f, 60.0f, 0);
            // The X speeds of -30, -10, 10 and 30 and the Y speeds of 60, 90, 90 and 60 mirror
            // each other around the pod.
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = -10; vel.Y = 90;
            Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = 10; vel.Y = 90;
            Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = 30; vel.Y = 60;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
        }
        #endregion
    }
}
