/*
 * Describes enemy spawns as a list of plain records holding each spawn's type, placement, facing,
 * sight, patrol range and optional spawn-time move.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Graphics.Animation;

using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;

#endregion

namespace Trashman.Xml
{
    public class EnemySpawnSaveList
    {
        public List<EnemySpawnSave> EnemySpawnSaves;
    }

    public class EnemySpawnSave
    {
        public float X;
        public float Y;
        public string Type;
        public Vector3 Position;
        public string Direction;
        public float Sight;
        public float PatrolRange;

        /// <summary>
        /// This MoveTo field is a Vector3; it is not the Trashman.Animation.MoveTo class, which
        /// only shares the name.
        /// </summary>
        public bool OnSpawnMove;
        public Vector3 MoveTo;

        public bool SpawnOnce;

        public bool PlayerTouchSpawn;
    }
}
