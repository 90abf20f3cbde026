/*
 * Keeps a reference to a JSON object passed to the constructor, next to two JObject stacks named
 * UndoStack and RedoStacl.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DravoLio.Managers
{
    public class ModuleImportHistoryManager
    {
        private JObject _data;
        private Stack<JObject> UndoStack = new Stack<JObject>();
        private Stack<JObject> RedoStacl = new Stack<JObject>();

        public ModuleImportHistoryManager(JObject data)
        {
            _data = data;
        }

        public void UpdateData()
        {

        }
    }
}
