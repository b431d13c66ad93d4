/*
 * Public-field data classes for XML serialization: a script holds named dialog lists, and each
 * dialog names a speaker and its ordered messages.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Trashman.Xml
{
    public class ScriptSave
    {
        public List<DialogSaveList> DialogSaveLists;
    }

    public class DialogSaveList
    {
        public List<DialogSave> DialogSaves;
        public string Name;
    }

    public class DialogSave
    {
        public string Name;
        public string Speaker;
        public List<string> MessageList;
    }
}
