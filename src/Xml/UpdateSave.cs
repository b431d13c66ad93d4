/*
 * Plain string fields hold an update's version, link and note.
 */
using System;
using System.Xml;

namespace Trashman.Xml
{
	public class UpdateSave
    {
        public string Version;

        public string Link;

        public string Note;
    }
}
