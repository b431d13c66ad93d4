using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using X10.FRB;

namespace Trashman.Items
{
    /// <summary>
    /// Drops a batch of materials one at a time, each at a random point of an area and thrown
    /// upward, then leaves the process loop. Set the batch, then add it as a process.
    /// </summary>
    public class ItemDropper : IProcessable
    {
        private static ItemDropper _instance;
        private static Random _rand = new Random();

        private int _processID;
        private ProcessStatus _status;

        private float _minX, _maxX, _minY, _maxY;
        private float _interval;
        private float _time;
        private float _lifeTime;
        private MaterialSize _size;
        /// <summary>
        /// MaterialType to how many are still to drop.
        /// </summary>
        private Dictionary<int, int> _items = new Dictionary<int, int>();

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        private ItemDropper()
        {
        }

        public static ItemDropper GetInstance()
        {
            if (_instance == null)
                _instance = new ItemDropper();
            return _instance;
        }

        public void SetDroppingParameter(float minX, float maxX, float minY, float maxY, float interval, MaterialSize size, Dictionary<int, int> items)
        {
            SetDroppingParameter(minX, maxX, minY, maxY, interval, size, items, 10f);
        }

        /// <param name="items">How many of each MaterialType, by its value.</param>
        /// <param name="lifeTime">Seconds each material waits to be picked up.</param>
        public void SetDroppingParameter(float minX, float maxX, float minY, float maxY, float interval, MaterialSize size, Dictionary<int, int> items, float lifeTime)
        {
            _minX = minX;
            _maxX = maxX;
            _minY = minY;
            _maxY = maxY;
            _interval = interval;
            _size = size;
            _lifeTime = lifeTime;
            _items = new Dictionary<int, int>(items);
            _time = 0;
        }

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

        public void OnRemove()
        {
            _status = ProcessStatus.Removed;
        }

        public void Update()
        {
            _time -= TimeManager.SecondDifference;
            if (_time > 0)
                return;
            _time = _interval;

            // Types still owed take turns at random.
            List<int> types = new List<int>();
            foreach (KeyValuePair<int, int> item in _items)
            {
                if (item.Value > 0)
                    types.Add(item.Key);
            }
            if (types.Count == 0)
            {
                ProcessManager.RemoveProcess(this);
                return;
            }
            int type = types[_rand.Next(types.Count)];
            _items[type] -= 1;

            Vector3 position = new Vector3(
                _minX + (float)_rand.NextDouble() * (_maxX - _minX),
                _minY + (float)_rand.NextDouble() * (_maxY - _minY), 0f);
            Vector3 velocity = new Vector3(_rand.Next(-20, 21), 40f + _rand.Next(40), 0f);
            Material.GetPooledItem().Drop((MaterialType)type, _size, ref position, ref velocity, _lifeTime, true);
        }

        public void PausedUpdate()
        {
        }
    }
}
