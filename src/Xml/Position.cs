/*
 * Plain serializable holders for XML data, each converting its public fields to the matching XNA
 * value type.
 */
namespace Trashman.Xml
{
    using Microsoft.Xna.Framework;

    public class PositionSave
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3 ToVector3()
        {
            return new Vector3(X, Y, Z);
        }
    }

    public class SizeSave
    {
        public float X;
        public float Y;

        public Vector2 ToVector2()
        {
            return new Vector2(X, Y);
        }
    }

    /// <summary>
    /// Integer fields copied one-to-one into an XNA Rectangle.
    /// </summary>
    public class RectangleSave
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle ToRectangle()
        {
            return new Rectangle(X, Y, Width, Height);
        }
    }
}
