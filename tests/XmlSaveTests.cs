using Microsoft.Xna.Framework;
using Trashman.Xml;
using Xunit;

namespace Trashman.Tests
{
    public class XmlSaveTests
    {
        [Fact]
        public void SavedRectangleAndPositionConvertToXnaTypes()
        {
            RectangleSave rect = new RectangleSave { X = 1, Y = 2, Width = 30, Height = 40 };
            Assert.Equal(new Rectangle(1, 2, 30, 40), rect.ToRectangle());
            PositionSave pos = new PositionSave { X = 1.5f, Y = -2, Z = 3 };
            Assert.Equal(new Vector3(1.5f, -2, 3), pos.ToVector3());
        }
    }
}
