#if ARES_UWP_WINDOWS
using Trashman.AssetLoader.Prototype;
#endif

namespace Trashman.UI
{
  using Trashman.Character;
  using FlatRedBall;
  using FlatRedBall.Graphics;
  using FlatRedBall.ManagedSpriteGroups;
  using X10.FRB;

  public class BossStatusUI : IProcessable
  {
    private int            _processID;
    private ProcessStatus  _status;
    private SpriteRig      _hpRig;
    private Sprite         _hpMask;
    private bool           _showing;

    private int            _hp;

    private Boss           _boss;

    private static BossStatusUI _instance = null;

    public int           ProcessID { get { return _processID; } }
    public ProcessStatus Status { get { return _status; } }

    public Boss Boss { get { return _boss;} }

    private BossStatusUI()
    {
      var loader = new X10.Trashman.AssetLoader.Content.GUI.HUD.Spritehud_boss();

      _hpRig = loader.ParseSpriteRig("PlayScreen");

      _hpMask = new Sprite();
      _hpMask.Texture = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(("Content/GUI/HUD/hud_boss_bar_full"), "PlayScreen");
    }

    public static BossStatusUI GetInstance()
    {
      if (_instance == null)
        _instance = new BossStatusUI();
      return _instance;
    }

    public static void DeleteInstance()
    {
      _instance = null;
    }

    public void ShowBossStatus(Boss boss)
    {
      if (boss != null)
      {
        _boss = boss;
      }
      _hpRig.Visible = true;
      _hpRig.SetPose("in", 0);
      _hpRig.Root.Visible = false;

      _showing = true;
    }

    public void HideBossStatus()
    {
      _hpMask.Visible = false;
      _hpRig.Cycle = false;
      _hpRig.SetPose("out", 0);
    }

    public void BossDie()
    {
      _boss = null;
      HideBossStatus();
    }

    public void AdjustPosition()
    {
      _hpRig.Root.RelativePosition.X = GameSetting.ActiveCamera.GetXViewVolByDistance(60f);
      _hpRig.Root.RelativePosition.Y = -GameSetting.ActiveCamera.GetYViewVolByDistance(60f);
    }

    public void OnRegister(int processID)
    {
      _processID = processID;
      _status = ProcessStatus.Running;

      SpriteManager.AddSpriteRig(_hpRig);
      SpriteManager.AddToLayer(_hpRig.BodySprites, GameSetting.UILayer);
      _hpRig.Root.AttachTo(GameSetting.ActiveCamera, false);
      _hpRig.Root.RelativePosition.X = GameSetting.ActiveCamera.GetXViewVolByDistance(60f);
      _hpRig.Root.RelativePosition.Y = -GameSetting.ActiveCamera.GetYViewVolByDistance(60f);
      _hpRig.Root.RelativePosition.Z = -60f;

      _hpRig.Visible = false;
      _hpRig.SetPose("show", 0);

      SpriteManager.AddSprite(_hpMask);
      _hpMask.AttachTo(_hpRig.Root, false);
      _hpMask.ScaleX = 26.45f;
      _hpMask.ScaleY = 1.83f;
      _hpMask.RelativePosition.X = -31.27f;
      _hpMask.RelativePosition.Y = 1.625f;
      _hpMask.RelativePosition.Z = 0.052f;
      _hpMask.Visible = false;
      SpriteManager.AddToLayer(_hpMask, GameSetting.UILayer);

      _showing = false;

      _hp = 0;
    }

    public void OnPause()
    {
      _status = ProcessStatus.Paused;
      HideBossStatus();
    }

    public void OnResume()
    {
      _status = ProcessStatus.Running;
      if (_boss != null)
        ShowBossStatus(null);
    }

    public void OnRemove()
    {
      _status = ProcessStatus.Terminated;
      _hpRig.Destroy();
      SpriteManager.RemoveSprite(_hpMask);
    }

    public void Update()
    {
      if (_showing)
      {
        if (_hpRig.JustCycled)
        {
          _showing = false;

          _hpRig.SetPose("show", 0);
          _hpMask.Visible = true;
        }
      }
      else
      {
        if (_hpRig.CurrentChain.Name != "show" && _hpRig.JustCycled)
        {
          if (_hpRig.CurrentChain.Name == "out")
          {
            _hpRig.Visible = false;
            _hpRig.Cycle = true;
            _hpRig.SetPose("show", 0);
          }
          else
            _hpRig.SetPose("show", 0);
        }

        if (_hpMask.Visible && _boss != null)
        {
          GameSetting.SCEasyBoss |= GameSetting.CurrentProfile.EasyMode;

          if (_hp != _boss.HP)
          {
            //動畫效果
            if (_hp > _boss.HP)
            {
              _hp -= _boss.HPMax / 100;
              if (_hp < _boss.HP)
                _hp = _boss.HP;
            }
            else
            {
              _hp += _boss.HPMax / 100;
              if (_hp > _boss.HP)
                _hp = _boss.HP;

              SoundLibrary.PlaySound(SoundFile.HPRefill);
            }

            _hpMask.LeftTextureCoordinate = (float)(_boss.HPMax - _hp) / (float)(_boss.HPMax);
            _hpMask.ScaleX = 26.45f * _hp / _boss.HPMax;
            _hpMask.RelativeX = 26.45f * (_boss.HPMax - _hp) / _boss.HPMax - 31.27f;
          }
        }
      }
      _hpRig.Manage();
    }

    public void PausedUpdate()
    {
      if (_hpRig.JustCycled)
      {
        _hpRig.Visible = false;
        _hpRig.Cycle = true;
        _hpRig.SetPose("show", 0);
      }
      _hpRig.Manage();
    }
  }
}
