using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.ManagedSpriteGroups;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using X10.FRB;
using Trashman.Animation;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Items;
using Trashman.Level;
using Trashman.ParticleEffects;
using Trashman.Profile;
using Trashman.UI;
using Trashman.Weapons;

namespace Trashman.Cinematic
{
    /// <summary>
    /// Runs the story of a play session: boss intros and the hand-overs after each boss death,
    /// weapon and grenade pick-ups, warps, the stage 5 unlock events and the endings. A cinematic
    /// is a list of cues, each run a set time after the one before it; a cue that shows a dialog
    /// holds the list until the dialog closes. Registering the Director also registers the in-play
    /// popups (with the option popups the pause menu opens), and removing it removes them.
    /// </summary>
    public class Director : IProcessable
    {
        private struct Cue
        {
            public float Delay;
            public Action Action;
        }

        private int _processID;
        private ProcessStatus _status;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private static Director _instance;

        private readonly List<Cue> _cues = new List<Cue>();
        private float _cueTime;
        private bool _holding;

        private Enemy _boss;
        private Sprite _fade;
        private float _gameOverTime;
        private bool _gameOver;

        private readonly List<IProcessable> _popups = new List<IProcessable>();

        /// <summary>
        /// The locker ring each stage 5 event hides, and the scenery frames it lights: event 1 is
        /// red, 2 green, 3 cyan ("blue" frames) and 4 yellow.
        /// </summary>
        private static readonly int[] LV5Locker = { -1, 1, 0, 3, 2 };
        private static readonly string[] LV5Frame = { null, "red", "green", "blue", "yellow" };
        private static readonly Vector3[] LV5Color =
        {
            Vector3.Zero, new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 0f)
        };

        public static Director GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Director();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// True while a cinematic is running.
        /// </summary>
        public bool Playing { get { return _cues.Count > 0 || _holding; } }

        #region cue list

        private void Then(float delay, Action action)
        {
            _cues.Add(new Cue { Delay = delay, Action = action });
        }

        /// <summary>
        /// Shows a dialog with the player's input on, and holds the cues until it closes. Input
        /// goes off again afterwards; EndFight hands it back.
        /// </summary>
        private void Say(string dialogName)
        {
            _holding = true;
            InputControlBinder.Enabled = true;
            DialogBoxUI.GetInstance().Show(dialogName, Continue);
        }

        private void Continue()
        {
            _holding = false;
            InputControlBinder.Enabled = false;
        }

        private void RunCues()
        {
            // Time counts only while cues wait, so a new cinematic's first delay starts when it is set.
            if (_cues.Count == 0)
            {
                _cueTime = 0f;
                return;
            }
            _cueTime += TimeManager.SecondDifference;
            // Cues with no delay run in the same frame as the cue before them.
            while (!_holding && _cues.Count > 0 && _cueTime >= _cues[0].Delay)
            {
                Cue cue = _cues[0];
                _cues.RemoveAt(0);
                _cueTime = 0f;
                cue.Action();
            }
        }

        #endregion

        #region common parts

        private static int Stage
        {
            get { return GameSetting.CurrentProfile.CurrentStage; }
        }

        /// <summary>
        /// Takes control from the player for a cinematic: input off, player standing still.
        /// </summary>
        private void TakeControl()
        {
            InputControlBinder.Enabled = false;
            GameSetting.CurrentPlayer.RootSprite.XVelocity = 0f;
            GameSetting.CurrentPlayer.ResetFire();
        }

        /// <summary>
        /// The end of every boss fight: control and camera go back to the player and the stage
        /// music returns.
        /// </summary>
        private void EndFight()
        {
            _boss = null;
            GameSetting.CurrentPlayer.Invincible = false;
            GameSetting.CurrentPlayer.EnableFSM = true;
            GameSetting.ActiveCamera.SideScrollingMode = true;
            GameSetting.CurrentScreen.SetBGMusic("level_" + Stage);
            InputControlBinder.Enabled = true;
        }

        /// <summary>
        /// Starts a boss fight once its intro is over.
        /// </summary>
        private void StartFight(string music)
        {
            if (_boss is Boss)
                BossStatusUI.GetInstance().ShowBossStatus((Boss)_boss);
            GameSetting.CurrentScreen.SetBGMusic(music);
            InputControlBinder.Enabled = true;
        }

        private Enemy CreateBoss(string type, Vector3 position, Direction face)
        {
            _boss = EnemyFactory.GetInstance().CreateEnemy(type, ref position, face);
            return _boss;
        }

        /// <summary>
        /// The dropped item flies into the player in one second and is collected. Items the boss
        /// still owns are only hidden; the boss removes them with itself.
        /// </summary>
        private void Collect(Sprite item, TimedEmitParticle wink, bool bossOwnsItem)
        {
            TakeControl();
            item.Acceleration = Vector3.Zero;
            item.Velocity = GameSetting.CurrentPlayer.RootSprite.Position - item.Position;
            Then(1f, () =>
            {
                item.Velocity = Vector3.Zero;
                if (wink != null)
                    wink.Destroy();
                if (bossOwnsItem)
                    item.Visible = false;
                else
                    SpriteManager.RemoveSprite(item);
                AudioManager.PlaySound("success");
            });
        }

        private void GiveWeapon(WeaponType weapon)
        {
            if (!GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey((int)weapon))
                GameSetting.CurrentProfile.AcquiredWeapon.Add((int)weapon, 1);
            GameMenuUI.GetInstance().RefreshMenuItemList();
            ProfileManager.SaveProfile(GameSetting.CurrentProfile);
        }

        private static void GiveGrenades(ItemType grenade, int amount)
        {
            Inventory.GetInstance().AddItem(grenade, amount);
            StatusUI.GetInstance().UpdateNumber();
        }

        /// <summary>
        /// A black sprite over the view; Update fades it by its alpha rate.
        /// </summary>
        private void Fade(float alphaRate)
        {
            _fade.Visible = true;
            _fade.AlphaRate = alphaRate;
        }

        #endregion

        #region boss intros (level events)

        /// <summary>
        /// Stage 1 mini boss: the walker strides into the arena, then fights.
        /// </summary>
        public void EventBossZytronWalker(object sender, params object[] args)
        {
            TakeControl();
            ZytronWalkerBoss walker = (ZytronWalkerBoss)CreateBoss("ZytronWalkerBoss", new Vector3(1768f, 28f, 0f), Direction.Left);
            walker.SpriteRig.SetPose("walk");
            walker.Animate(new MoveTo(1720f, 28f, 0f, 2f));
            Then(2f, () => Say("ZytronWalker"));
            Then(0f, () =>
            {
                walker.Activate();
                StartFight("mini_boss");
            });
        }

        /// <summary>
        /// Stage 1 boss: Goliath waits just behind the play plane, out of reach, while its turrets
        /// fire; the two on its sockets sit one unit in front of it, in the plane, to be shot.
        /// </summary>
        public void EventBossGoliath(object sender, params object[] args)
        {
            TakeControl();
            Goliath goliath = (Goliath)CreateBoss("Goliath", new Vector3(2616f, 72f, -1f), Direction.Left);
            GameSetting.ActiveCamera.Shake(2, 1.5f);
            AudioManager.PlaySound("miniboss_roar");
            Then(1.5f, () => Say("Goliath"));
            Then(0f, () =>
            {
                goliath.ActivateTurret();
                GameSetting.CurrentScreen.SetBGMusic("mini_boss");
                InputControlBinder.Enabled = true;
            });
        }

        /// <summary>
        /// Stage 2 mini boss: the gunner walks in, then fights.
        /// </summary>
        public void EventBossZytronGunner(object sender, params object[] args)
        {
            TakeControl();
            float y = GameSetting.CurrentPlayer.RootSprite.Position.Y;
            ZytronGunner gunner = (ZytronGunner)CreateBoss("ZytronGunner", new Vector3(2090f, y, 0f), Direction.Left);
            gunner.SpriteRig.SetPose("walk");
            gunner.Animate(new MoveTo(2040f, y, 0f, 1.5f));
            Then(1.5f, () => Say("ZytronGunner"));
            Then(0f, () =>
            {
                gunner.Activate();
                StartFight("mini_boss");
            });
        }

        /// <summary>
        /// Stage 2 boss: the arena is walled in and Carrion runs its own opening.
        /// </summary>
        public void EventBossCarrion(object sender, params object[] args)
        {
            TakeControl();
            Carrion carrion = (Carrion)CreateBoss("Carrion", new Vector3(3528f, 400f, 0f), Direction.Left);
            carrion.CreateWall();
            Then(0.5f, () => Say("Carrion"));
            Then(0f, () =>
            {
                GameSetting.CurrentScreen.SetBGMusic("boss_3_4");
                InputControlBinder.Enabled = true;
            });
        }

        /// <summary>
        /// Stage 4 boss: the guardian is possessed by the core, wakes, and once it has landed its
        /// "Boss" dialog hands over to BossPrimeGuardian5.
        /// </summary>
        public void EventBossPrimeGuardian(object sender, params object[] args)
        {
            TakeControl();
            PrimeGuardian guardian = (PrimeGuardian)CreateBoss("PrimeGuardian", new Vector3(2544f, 95f, 0f), Direction.Left);
            guardian.Possessed();
            Then(2f, () => Say("PrimeGuardian"));
            Then(0f, () => guardian.Activate());
        }

        /// <summary>
        /// After the guardian's "Boss" dialog: the first phase begins.
        /// </summary>
        public void BossPrimeGuardian5()
        {
            ((PrimeGuardian)_boss).Start();
        }

        /// <summary>
        /// Stage 5 boss: the core gathers its orbit, charges, then opens fire.
        /// </summary>
        public void EventBossTheCore(object sender, params object[] args)
        {
            TakeControl();
            TheCore core = (TheCore)CreateBoss("TheCore", new Vector3(1072f, 200f, -60f), Direction.Left);
            core.Openning();
            Then(4f, () => Say("TheCore"));
            Then(0f, () => core.Activate());
            Then(5.5f, () => core.Start());
        }

        /// <summary>
        /// The core has lost half its health and rises to the front (the core turns input back
        /// on when it arrives).
        /// </summary>
        public void BossTheCoreChange1()
        {
            TakeControl();
            ((TheCore)_boss).ChangePhase1();
        }

        /// <summary>
        /// Every turret is down: the core charges, sheds its rotor and sends out its weapons (the
        /// core turns input back on when they appear).
        /// </summary>
        public void BossTheCore6()
        {
            TakeControl();
            TheCore core = (TheCore)_boss;
            // The core zeroes its delay after this call returns, so its charge is set on the next cue.
            Then(0f, () => core.FullCharge());
            Then(5.5f, () => core.Dispatch());
        }

        #endregion

        #region boss deaths and pick-ups

        /// <summary>
        /// Stage 1 mini boss dropped the HE grenades.
        /// </summary>
        public void AcquireHEGrenade(Sprite he, TimedEmitParticle wink)
        {
            Collect(he, wink, false);
            Then(0f, () =>
            {
                GameSetting.CurrentProfile.HELevel = 1;
                GiveGrenades(ItemType.HEGrenade, 3);
                ProfileManager.SaveProfile(GameSetting.CurrentProfile);
                Say("AcquireHEGrenade");
            });
            Then(0f, () =>
            {
                EndFight();
                Instruct("grenade", "Throw a grenade", TrashmanControl.Grenade);
            });
        }

        /// <summary>
        /// Goliath died with the EMP already owned: the fight ends after its last blast.
        /// </summary>
        public void WaitingBossGoliathExplode()
        {
            Then(2f, EndFight);
        }

        /// <summary>
        /// Goliath dropped the EMP grenades.
        /// </summary>
        public void AcquireEMPGrenade(Sprite emp, TimedEmitParticle wink)
        {
            Collect(emp, wink, false);
            Then(0f, () =>
            {
                GameSetting.CurrentProfile.EMPLevel = 1;
                GiveGrenades(ItemType.EMPGrenade, 3);
                ProfileManager.SaveProfile(GameSetting.CurrentProfile);
                Say("AcquireEMPGrenade");
            });
            Then(0f, () =>
            {
                EndFight();
                Instruct("switch_grenade", "Switch grenades", TrashmanControl.SwitchGrenade);
            });
        }

        /// <summary>
        /// The gunner's laser SMG is picked up.
        /// </summary>
        public void LaserSMGAcquiring(Sprite laserSMG)
        {
            Collect(laserSMG, null, true);
            Then(0f, () =>
            {
                GiveWeapon(WeaponType.LaserSMG);
                Say("AcquireLaserSMG");
            });
            Then(0f, () =>
            {
                EndFight();
                Instruct("cycle_weapon", "Change weapons", TrashmanControl.CycleWeaponNext);
            });
        }

        /// <summary>
        /// Tarus hands over the wave emitter after the sentinel fight.
        /// </summary>
        public void AcquireWaveEmitter(Sprite waveEmitter)
        {
            Collect(waveEmitter, null, true);
            Then(0f, () =>
            {
                GiveWeapon(WeaponType.WaveEmitter);
                Say("AcquireWaveEmitter");
            });
            Then(0f, EndFight);
        }

        /// <summary>
        /// Stage 4 mini boss is down.
        /// </summary>
        public void GoliathMK2Die()
        {
            Then(3f, EndFight);
        }

        /// <summary>
        /// The guardian dropped the photon launcher; the stage ends down the hallway.
        /// </summary>
        public void AcquirePhotonLauncher(Sprite photon, TimedEmitParticle wink)
        {
            Collect(photon, wink, false);
            Then(0f, () =>
            {
                GiveWeapon(WeaponType.PhotonLauncher);
                Say("AcquirePhotonLauncher");
            });
            Then(0f, HallwayEnding);
        }

        /// <summary>
        /// The end of stage 4: the player runs off down the hallway and the stage is scored.
        /// </summary>
        public void HallwayEnding()
        {
            _boss = null;
            TakeControl();
            Player player = GameSetting.CurrentPlayer;
            player.EnableFSM = false;
            player.FaceDirection = Direction.Right;
            player.SpriteRig.SetPose("run_idle");
            player.Cycle = true;
            player.RootSprite.XVelocity = 50f;
            Then(2f, () => Fade(1f));
            Then(1f, () =>
            {
                player.RootSprite.XVelocity = 0f;
                ScoreUI.GetInstance().Show();
            });
        }

        /// <summary>
        /// After the last shot dialog: the dying core charges once more, the player takes the
        /// arch cannon and ends it, and the stage is scored before the credits.
        /// </summary>
        public void CoreEnding()
        {
            TheCore core = (TheCore)_boss;
            _boss = null;
            TakeControl();
            core.End();
            if (!GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey((int)WeaponType.ArchCannon))
                GameSetting.CurrentProfile.AcquiredWeapon.Add((int)WeaponType.ArchCannon, 1);
            GameSetting.CurrentPlayer.ChangetoDestroyer();
            Then(2f, () =>
            {
                Vector3 target = core.SpriteRig.Root.Position;
                TimedEmitParticlePool.Instance.Summon("ending_lockon", ref target, 3f);
                AudioManager.PlaySound("charge");
            });
            Then(3f, () =>
            {
                Vector3 aim = core.SpriteRig.Root.Position - GameSetting.CurrentPlayer.RootSprite.Position;
                GameSetting.CurrentPlayer.FireWeapon((float)Math.Atan2(aim.Y, aim.X));
                Vector3 at = GameSetting.CurrentPlayer.RootSprite.Position;
                TimedEmitParticlePool.Instance.Summon("ending_ares", ref at, 2f);
                AudioManager.PlaySound("valkyl_cannon");
            });
            Then(1f, () =>
            {
                core.GoToCinematic();
                Vector3 at = core.SpriteRig.Root.Position;
                TimedEmitParticlePool.Instance.Summon("ending_fire", ref at, 3f);
                TimedEmitParticlePool.Instance.Summon("ending_vakyl", ref at, 3f);
                GameSetting.ActiveCamera.Shake(3, 3f);
                AudioManager.PlaySound("boss_1_die");
            });
            Then(3f, () => Say("Ending"));
            Then(0f, () => Fade(0.5f));
            Then(2f, () => ScoreUI.GetInstance().Show());
        }

        #endregion

        #region warps, data cubes and stage 5 events

        /// <summary>
        /// Fades out, moves the player (and the camera with it) and fades back in.
        /// </summary>
        public void FadeWarp(Vector3 position)
        {
            TakeControl();
            Fade(2f);
            Then(0.5f, () =>
            {
                GameSetting.CurrentPlayer.RootSprite.Position = position;
                GameSetting.ActiveCamera.X = position.X;
                GameSetting.ActiveCamera.Y = position.Y;
                Fade(-2f);
            });
            Then(0.5f, () => InputControlBinder.Enabled = true);
        }

        /// <summary>
        /// The tutorial ambush of stage 1 leaves the first data cube, which teaches the recycle
        /// menu.
        /// </summary>
        public void AcquireDatacube1()
        {
            TakeControl();
            GameSetting.CurrentProfile.TutorialDatacube = true;
            if (!GameSetting.CurrentProfile.AcquiredData.Contains((int)DataCubeType.Ares))
                GameSetting.CurrentProfile.AcquiredData.Add((int)DataCubeType.Ares);
            GameMenuUI.GetInstance().AcquireDataCube(DataCubeType.Ares);
            ProfileManager.SaveProfile(GameSetting.CurrentProfile);
            AudioManager.PlaySound("success");
            Then(0.5f, () => Say("Datacube"));
            Then(0f, () =>
            {
                InputControlBinder.Enabled = true;
                Instruct("recycle", "Open the recycle menu", TrashmanControl.RecycleMenu);
            });
        }

        /// <summary>
        /// The survival ambush of stage 5 releases its event (the red one).
        /// </summary>
        public void LV5SurvivalClear()
        {
            UnlockLV5Event(1);
        }

        /// <summary>
        /// A stage 5 unlocker is reached. args[0] is the event number, 0 to 4.
        /// </summary>
        public void EventLV5Unlock(object sender, params object[] args)
        {
            UnlockLV5Event((int)args[0]);
        }

        private void UnlockLV5Event(int number)
        {
            if (GameSetting.LV5UnlockedEvent[number])
                return;
            GameSetting.LV5UnlockedEvent[number] = true;
            LV5EventController controller = LV5EventController.GetInstance();
            controller.UnlockerRelease(number);
            if (number == 0)
            {
                controller.Locker0Release();
                (BulletCollisionProcesser.GetInstance().LevelObjectList["door3"] as BlastDoor).Activate = true;
            }
            else
            {
                controller.LockerRelease(LV5Locker[number]);
                foreach (SpriteFrame frame in GameSetting.CurrentScreen.SpriteFrameList)
                {
                    if (frame.Name.StartsWith(LV5Frame[number]))
                    {
                        frame.ColorOperation = ColorOperation.ColorTextureAlpha;
                        frame.Red = LV5Color[number].X;
                        frame.Green = LV5Color[number].Y;
                        frame.Blue = LV5Color[number].Z;
                    }
                }
            }
            GameSetting.ActiveCamera.Shake(2, 1f);
            AudioManager.PlaySound("success");
        }

        #endregion

        #region tutorials

        /// <summary>
        /// Shows a tutorial once per profile; it closes when the player uses the control it
        /// teaches. Returns whether it was shown now.
        /// </summary>
        private bool Instruct(string name, string description, TrashmanControl control)
        {
            if (GameSetting.CurrentProfile.Tutorials.Contains(name))
                return false;
            GameSetting.CurrentProfile.Tutorials.Add(name);

            InstructionData data = new InstructionData();
            data.Description = description;
            data.JoyChain = name;
            foreach (ControlMenuItem item in ControlOptionUI.MovementAndCombatInput)
            {
                if (item.Control.Contains(control))
                    data.MouseKeyboardInput = item.PrimaryInput;
            }
            data.HilightSpriteList = new SpriteList();
            data.CompleteCondition = () => InputControlBinder.KeyPushed(control);
            data.ShowValkyl = true;
            data.ShowControl = data.MouseKeyboardInput != null;
            InstructionUI.GetInstance().Show(data);
            return true;
        }

        /// <summary>
        /// The first tutorials of the first stage, one after the other, and the repair kit one the
        /// first time the player is badly hurt while holding a kit.
        /// </summary>
        private void CheckTutorials()
        {
            if (InstructionUI.GetInstance().Showing || !InputControlBinder.Enabled)
                return;
            Player player = GameSetting.CurrentPlayer;
            if (Stage == 1 && (Instruct("jump", "Jump", TrashmanControl.Jump) ||
                Instruct("fire", "Fire your weapon", TrashmanControl.Fire) || Instruct("roll", "Roll", TrashmanControl.Roll)))
            {
                return;
            }
            if (player.HP > 0 && player.HP < player.HPMax / 2 && Inventory.GetInstance().GetItemAmount(ItemType.RepairKit) > 0)
            {
                Instruct("repairkit", "Use a repair kit", TrashmanControl.RepairKit);
            }
        }

        #endregion

        #region endings

        /// <summary>
        /// Ends the play session. GameOver opens the game-over menu; StageClear records the stage
        /// and moves on to the next one (the credits after the last); ChangeStage loads the
        /// profile's current stage again, at its last checkpoint; AbortMission goes back to the
        /// main menu.
        /// </summary>
        public void Ending(EndingType type)
        {
            switch (type)
            {
                case EndingType.GameOver:
                    GameOverUI.GetInstance().Show();
                    return;
                case EndingType.StageClear:
                    int stage = Stage;
                    GameSetting.CurrentProfile.Score[stage - 1] = Math.Max(GameSetting.CurrentProfile.Score[stage - 1], ScoreUI.GetInstance().Score);
                    if (stage < 5)
                        GameSetting.CurrentProfile.CurrentStage = stage + 1;
                    GameSetting.CurrentProfile.UnlockedStage = Math.Max(GameSetting.CurrentProfile.UnlockedStage, stage + 1);
                    GameSetting.SCTotalDamage = 0;
                    GameSetting.SCDamageFromBoss = 0;
                    GameSetting.SCCollectedMaterial = 0;
                    GameSetting.SCEasyBoss = false;
                    ProfileManager.SaveProfile(GameSetting.CurrentProfile);
                    Leave(stage == 5 ? "Trashman.Screens.CreditScreen" : "Trashman.Screens.PlayScreen");
                    return;
                case EndingType.ChangeStage:
                    Leave("Trashman.Screens.PlayScreen");
                    return;
                case EndingType.AbortMission:
                    Leave("Trashman.Screens.MainMenuScreen");
                    return;
            }
        }

        private void Leave(string screen)
        {
            _cues.Clear();
            _holding = false;
            if (ProcessManager.Paused)
                ProcessManager.Resume();
            InputControlBinder.Enabled = true;
            GameSetting.CurrentScreen.MoveToScreen(screen);
        }

        #endregion

        #region IProcessable Members

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;

            _cues.Clear();
            _holding = false;
            _boss = null;
            _gameOverTime = 0f;
            _gameOver = false;

            _fade = SpriteManager.AddSprite(GameSetting.Black100, GameSetting.UILayer);
            _fade.AttachTo(GameSetting.ActiveCamera, false);
            _fade.RelativePosition = new Vector3(0f, 0f, -80f);
            _fade.ScaleX = 80f;
            _fade.ScaleY = 45f;
            _fade.Alpha = 0f;
            _fade.Visible = false;

            if (FinishingButtonUI.ButtonTexture.Count == 0)
            {
                foreach (string button in Enum.GetNames(typeof(Buttons)))
                    FinishingButtonUI.ButtonTexture[button] = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/btn_" + button.ToLower(), "Global");
                FinishingButtonUI.ButtonTexture["key_large"] = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/btn_key_large", "Global");
                FinishingButtonUI.ButtonTexture["key_small"] = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/btn_key_small", "Global");
            }

            _popups.Clear();
            _popups.Add(DialogBoxUI.GetInstance());
            _popups.Add(CheckPointUI.GetInstance());
            _popups.Add(ScoreUI.GetInstance());
            _popups.Add(GameMenuUI.GetInstance());
            _popups.Add(InstructionUI.GetInstance());
            _popups.Add(FinishingButtonUI.GetInstance());
            _popups.Add(InGameOptionUI.GetInstance());
            _popups.Add(GameOverUI.GetInstance());
            _popups.Add(GameplayOptionUI.GetInstance());
            _popups.Add(AudioOptionUI.GetInstance());
            _popups.Add(GraphicOptionUI.GetInstance());
            _popups.Add(ControlOptionUI.GetInstance());
            _popups.Add(AchievementUI.GetInstance());
            foreach (IProcessable popup in _popups)
                ProcessManager.AddProcess(popup);
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Running;
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Removed;

            foreach (IProcessable popup in _popups)
                ProcessManager.RemoveProcess(popup);
            _popups.Clear();
            DialogBoxUI.DeleteInstance();
            CheckPointUI.DeleteInstance();
            ScoreUI.DeleteInstance();
            GameMenuUI.DeleteInstance();
            InstructionUI.DeleteInstance();
            FinishingButtonUI.DeleteInstance();
            InGameOptionUI.DeleteInstance();
            GameOverUI.DeleteInstance();
            GameplayOptionUI.DeleteInstance();
            AudioOptionUI.DeleteInstance();
            GraphicOptionUI.DeleteInstance();
            ControlOptionUI.DeleteInstance();
            AchievementUI.DeleteInstance();

            SpriteManager.RemoveSprite(_fade);
        }

        public void Update()
        {
            RunCues();
            UpdateFade();

            // A dead player gets the game-over menu once the death animation has played.
            if (GameSetting.CurrentPlayer.HP <= 0)
            {
                _gameOverTime += TimeManager.SecondDifference;
                if (_gameOverTime >= 3f && !_gameOver)
                {
                    _gameOver = true;
                    Ending(EndingType.GameOver);
                }
            }
            else if (!Playing)
            {
                CheckTutorials();
            }
        }

        /// <summary>
        /// Cinematics keep running while the game is paused.
        /// </summary>
        public void PausedUpdate()
        {
            RunCues();
            UpdateFade();
        }

        private void UpdateFade()
        {
            if (_fade.Visible && _fade.AlphaRate < 0f && _fade.Alpha <= 0f)
            {
                _fade.AlphaRate = 0f;
                _fade.Visible = false;
            }
        }

        #endregion
    }
}
