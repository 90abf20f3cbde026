/*
 * Holds a variable's name, icon URI and integer order as auto-properties. The private fields
 * declared above are separate from these properties.
 */
using System;

namespace DravoLio.Views.Pojo
{
    public class VariableItemPojo
    {
        private String _variableName;
        private Uri _variableIcon;
        private Uri _variableOrder;

        public String VariableName { set; get; }
        public Uri VariableIcon { set; get; }
        public Int32 VariableOrder { set; get; }
    }
}
