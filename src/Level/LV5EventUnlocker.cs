/*
 * Builds and animates an unlock marker made of four tinted rings stacked over a spinning pyramid
 * model, plus a particle scatter. Create sets up all three parts and marks the marker Active.
 * While Active, Update pulses the rings. Unlock clears Active, launches the top ring and starts a
 * 0.75 second countdown. Update then uses that countdown to launch the remaining rings, while the
 * pyramid swells, shrinks and is removed. Destroy removes the rings, the model and the scatter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Audio;
using Trashman.ParticleEffects;
using FlatRedBall.Math;
using Microsoft.Xna.Framework.Input;


namespace Trashman.Level
{
    public class LV5EventUnlocker
    {
        public FlatRedBall.Sprite[] Rings;
        public TimedEmitParticle Scatter;
        public PositionedModel Pyramid;

        public bool Active;
        /// <summary>
        /// This is a countdown in seconds set by Unlock. Update launches the remaining rings as it
        /// crosses 0.5, 0.25 and 0.
        /// </summary>
        private float _time;


        public void Create(Vector3 position, float red, float green, float blue)
        {
            Rings = new FlatRedBall.Sprite[4];

            for (int i = 0; i < 4; i++)
            {
                Rings[i] = SpriteManager.AddSprite("Content/LVL/GRP/lv5_node_03");
                Rings[i].ScaleX = 16;
                Rings[i].ScaleY = 16;
                Rings[i].RotationX = FlatRedBall.Math.MathFunctions.PiOver2;
                // Even rings get -1 and odd rings +1, so neighbouring rings spin in opposite
                // directions.
                Rings[i].RotationYVelocity = ((i%2)*2-1);
                Rings[i].ColorOperation = FlatRedBall.Graphics.ColorOperation.Add;
                Rings[i].BlendOperation = FlatRedBall.Graphics.BlendOperation.Additive;
                Rings[i].AlphaRate = -1f;

                Rings[i].Red = red;
                Rings[i].Green = green;
                Rings[i].Blue = blue;

                // The offset i*4-6 gives y values of -6, -2, 2 and 6 around position, so index 3
                // is the top ring.
                Rings[i].Position = position + new Vector3(0, i * 4 - 6, 0);
            }

            //model
            Pyramid = new PositionedModel();
            // The model is picked by exact equality with 1. (1,1,x) gives yellow, (1,0,1) magenta,
            // (1,0,0) red, (0,x,1) blue and anything else green.
            if (red == 1) 
            {
                if (green == 1)
                {
                    Pyramid.XnaModel = FlatRedBallServices.Load<Model>(@"Content/LVL/GRP/model/piramid_yellow");
                }
                else if (blue == 1)
                {
                    Pyramid.XnaModel = FlatRedBallServices.Load<Model>(@"Content/LVL/GRP/model/piramid_magenta");
                }
                else
                {
                    Pyramid.XnaModel = FlatRedBallServices.Load<Model>(@"Content/LVL/GRP/model/piramid_red");
                }

            }
            else
            {
                if (blue == 1)
                {
                    Pyramid.XnaModel = FlatRedBallServices.Load<Model>(@"Content/LVL/GRP/model/piramid_blue");
                }
                else
                {
                    Pyramid.XnaModel = FlatRedBallServices.Load<Model>(@"Content/LVL/GRP/model/piramid_green");
                }
            }
            ModelManager.AddModel(Pyramid);
            Pyramid.Position = position + new Vector3(0, -4, 0);
            Pyramid.RotationYVelocity = 2;
            Pyramid.ScaleX = 1.5f;
            Pyramid.ScaleY = 1.5f;
            Pyramid.ScaleZ = 1.5f;

            //particle
            Scatter = TimedEmitParticlePool.Instance.Summon("scatter", ref position, -1);
            Scatter.Emitters[0].EmissionSettings.Red = red;
            Scatter.Emitters[0].EmissionSettings.Green = green;
            Scatter.Emitters[0].EmissionSettings.Blue = blue;
            Scatter.Emitters[0].BoundedEmission = true;
            Active = true;
        }
        public void Unlock()
        {
            // The top ring leaves first, and Update releases indices 2, 1 and 0 as _time runs
            // down.
            ReleaseRing(3);

            Active = false;
            _time = 0.75f;

            Pyramid.RotationYVelocity = 10;
            Pyramid.ScaleXVelocity = 5;
            Pyramid.ScaleYVelocity = 5;
            Pyramid.ScaleZVelocity = 5;
            // With YVelocity -10 and YAcceleration 100, the pyramid dips about 0.5 units over 0.1
            // seconds and then rises ever faster.
            Pyramid.YAcceleration = 100;
            Pyramid.YVelocity = -10;

            Scatter.Destroy();
            AudioManager.PlaySound("success");
        }

        private void ReleaseRing(int num)
        {
            Rings[num].YVelocity = 10;
            Rings[num].YAcceleration = 100;
            Rings[num].ScaleXVelocity = -15;
            Rings[num].ScaleYVelocity = -15;
            Rings[num].Alpha = 1;
            // Alpha restarts at 1 and loses 0.4 per second, so a released ring fades over 2.5
            // seconds while it rises and shrinks.
            Rings[num].AlphaRate = -0.4f;

        }

        public void Update()
        {
            if (Active)
            {
                // Only ring 0 is checked. All four share one rate, so flipping it when alpha
                // reaches 1 or falls to 0.5 makes them pulse together between those values.
                if (Rings[0].AlphaRate > 0 && Rings[0].Alpha == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Rings[i].AlphaRate = -1f;
                    }
                }
                else if (Rings[0].AlphaRate < 0 && Rings[0].Alpha <= 0.5f)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Rings[i].AlphaRate = 1f;
                    }
                }
            }
            else
            {
                if (_time > 0)
                {
                    // Keeping the previous value lets each threshold fire on the frame where _time
                    // first crosses it. For example, a frame taking _time from 0.52 to 0.49
                    // releases ring 2.
                    float ot = _time;
                    _time -= TimeManager.SecondDifference;
                    if (_time <= 0)
                    {
                        ReleaseRing(0);
                    }
                    else if (_time <= 0.25f && ot > 0.25f)
                    {
                        ReleaseRing(1);
                    }
                    else if (_time <= 0.5f && ot > 0.5f)
                    {
                        ReleaseRing(2);
                    }
                }

                // Ring 0 is released last, so by the time its fade reaches 0 the earlier rings
                // have faded too, and all four can be removed.
                if (Rings[0].Alpha == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        SpriteManager.RemoveSprite(Rings[i]);
                    }
                }

                // In this class only Unlock sets a positive YAcceleration, so this branch runs
                // only during the pyramid's exit animation.
                if (Pyramid.YAcceleration > 0)
                {
                    // Scale speed starts at 5 and drops by 20 per second. The scale therefore
                    // grows from 1.5 to about 2.1 at 0.25 seconds and reaches 0 near 0.71 seconds.
                    Pyramid.ScaleXVelocity -= TimeManager.SecondDifference * 20;
                    Pyramid.ScaleYVelocity -= TimeManager.SecondDifference * 20;
                    Pyramid.ScaleZVelocity -= TimeManager.SecondDifference * 20;

                    if (Pyramid.ScaleX <= 0)
                    {
                        ModelManager.RemoveModel(Pyramid);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the rings, the model and the scatter at whatever point the animation has
        /// reached.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < 4; i++)
            {
                SpriteManager.RemoveSprite(Rings[i]);
            }
            ModelManager.RemoveModel(Pyramid);
            Scatter.Destroy();



        }

    }
}
