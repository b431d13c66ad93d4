using FlatRedBall;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using X10.FRB;

namespace Trashman.ParticleEffects
{
    /// <summary>
    /// A pooled emitter list run as a process: it emits every frame until its lifetime runs out (a
    /// negative lifetime lasts until Destroy), then goes back to TimedEmitParticlePool. The particles
    /// it emits are gathered in ParticleSprite; with Damage set they hurt the player they touch.
    /// </summary>
    public class TimedEmitParticle : IProcessable
    {
        private int _processID;
        private ProcessStatus _status;
        private EmitterList _emitters;
        private SpriteList _particleSprite = new SpriteList();
        private float _lifeTime;
        private int _damage;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        public EmitterList Emitters
        {
            get { return _emitters; }
            set { _emitters = value; }
        }

        public SpriteList ParticleSprite { get { return _particleSprite; } }

        public float LifeTime { set { _lifeTime = value; } }

        public int Damage { set { _damage = value; } }

        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Running;
        }

        /// <summary>
        /// The particles already out keep flying; their list stays with whoever took it, and the
        /// next summon starts a new one.
        /// </summary>
        public void OnRemove()
        {
            _status = ProcessStatus.Removed;
            _particleSprite = new SpriteList();
            TimedEmitParticlePool.Instance.StoreEmitter(this);
        }

        public void Update()
        {
            for (int i = 0; i < _emitters.Count; i++)
                _emitters[i].TimedEmit(_particleSprite);

            if (_damage > 0 && GameSetting.CurrentPlayer != null)
            {
                AxisAlignedRectangle player = GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle;
                foreach (Sprite particle in _particleSprite)
                {
                    if (player.IsPointInside(particle.X, particle.Y))
                    {
                        GameSetting.CurrentPlayer.ReceivedDamage(_damage);
                        break;
                    }
                }
            }

            if (_lifeTime >= 0f)
            {
                _lifeTime -= TimeManager.SecondDifference;
                if (_lifeTime <= 0f)
                    Destroy();
            }
        }

        public void PausedUpdate()
        {
        }

        public void Destroy()
        {
            ProcessManager.RemoveProcess(this);
        }
    }
}
