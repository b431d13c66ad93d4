/*
 * Contracts for level objects: conveyor object spawn and destroy callbacks, crane activity
 * notices, breakable objects with HP, and objects that can pause and resume.
 */
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Graphics.Model;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FlatRedBall.Graphics;
using Trashman.Common;
using FlatRedBall.Graphics.PostProcessing;
using Trashman.Collision;
using Trashman.Character;

namespace Trashman.Level {
    /* delegates */
    public delegate PositionedObject ConveyorObjectAppearEventHandler();
    public delegate void ConveyorObjectDestroyEventHandler(PositionedObject objectToDestroy);	
    public delegate void CraneActivityEventHandler(Crane crane);
    
    /* interfaces */
    public interface IBreakable
    {
        int HP { get; }
        void ReceivedDamage(int damage);
    }

	public interface IStopable
	{
		bool Stopped { get; }

		/// <summary>
		/// Takes a duration, while Start resumes without one.
		/// </summary>
		void Stop(float stopTime);
		void Start();
	}
    
	public interface IMoveable		
	{
        Vector2 Velocity { get; }
        /// <summary>
        /// A settable flag, so other code can mark the object as crushing.
        /// </summary>
        bool CrushingFlag { get; set; }
	}
}
