using System;
using FlatRedBall;
using FlatRedBall.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace X10.FRB
{
    /// <summary>
    /// A sprite the mouse can point at. The hover area is its own size (half width, half height
    /// around the sprite's centre), apart from the sprite's scale, which also covers the glow drawn
    /// around the button.
    /// </summary>
    public class Button : Sprite
    {
        private Vector2 _size;

        public Button(string textureName, ref Vector2 size)
            : this(FlatRedBallServices.Load<Texture2D>(textureName, "Global"), ref size)
        {
        }

        public Button(Texture2D texture, Vector2 size)
            : this(texture, ref size)
        {
        }

        public Button(Texture2D texture, ref Vector2 size)
        {
            Texture = texture;
            _size = size;
        }

        /// <summary>
        /// Whether the mouse points inside the hover area, taken on the plane of the button.
        /// </summary>
        public bool CheckMouseHover()
        {
            return Math.Abs(InputManager.Mouse.WorldXAt(Z) - X) <= _size.X &&
                   Math.Abs(InputManager.Mouse.WorldYAt(Z) - Y) <= _size.Y;
        }
    }
}
