/*
 * Holds achievement and progress data as plain public fields grouped by stage, boss, maximum
 * counts and cutscenes.
 */
#region Using Statements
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
    /// <summary>
    /// Unset fields keep C# defaults: false for the flags, 0 for the maxima and null for Current
    /// until a list is assigned.
    /// </summary>
    public class AchievementSave
    {
        /// <summary>
        /// A null list and an empty list differ here, so readers must check for null.
        /// </summary>
        public List<int> Current;
        public bool NotDieStage1;
        public bool NotDieStage2;
        public bool NotDieStage3;
        public bool NotDieStage4;
        public bool NotDieStage5;

        public bool NotRepairStage1;
        public bool NotRepairStage2;
        public bool NotRepairStage3;
        public bool NotRepairStage4;
        public bool NotRepairStage5;

        public bool BlasterKillGoliath;
        public bool BlasterKillCarrion;
        public bool BlasterKillSentinel;
        public bool BlasterKillPrimeGuardian;
        public bool BlasterKillMinos;

        public int MaxEnergy;
        public int MaxMechanical;
        public int MaxShard;

        public bool NotSkipIntro;
        public bool NotSkipCarson;
        public bool NotSkipZytron;
        public bool NotSkipFinale;
    }
}
