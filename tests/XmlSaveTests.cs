/*
 * Checks the XML save types: saved rectangles and positions convert to XNA Rectangle and Vector3,
 * and an event list whose Arguments element is empty still deserializes into an empty collection.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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

        [Fact]
        public void AnEventWithAnEmptyArgumentsElementLoads()
        {
            const string xml = "<EventSaveList><EventSaves><EventSave name=\"Ending\" handler=\"EventEnding\"><Arguments /></EventSave></EventSaves></EventSaveList>";
            EventSaveList list = null;
            // Deserializing on a task with a five-second wait turns a hang into a test failure
            // instead of a stalled run.
            Task load = Task.Run(() => list = (EventSaveList)Helper.GetXmlSerializer(typeof(EventSaveList)).Deserialize(new StringReader(xml)));
            Assert.True(load.Wait(5000));
            // The empty element gives an empty collection, and exactly one event is loaded.
            Assert.Empty(list.EventSaves.Single().Arguments);
        }
    }
}
