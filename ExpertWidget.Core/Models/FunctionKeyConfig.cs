/*
 * Pairs a function key number with the command assigned to it and a flag for whether the
 * assignment is active. It also turns the key number into a label such as "fn3" or "fnF1". Two
 * configs are equal when their commands are equal, whatever their keys.
 */
using System.Collections.Generic;

namespace ExpertWidget.Models
{
    public class FunctionKeyConfig : IFunctionKeyConfig
    {
        public FunctionKeyConfig()
        {

        }

        public FunctionKeyConfig(int key)
        {
            Key = key;
        }

        public FunctionCommand SelectedFunctionCommand { get; set; }

        public int Key { get; set; }

        public string KeySymbol => KeyToSymbol();

        public bool IsKeyConfigActive { get; set; }

        public override bool Equals(object obj)
        {
            var item = obj as FunctionKeyConfig;
            return item != null &&
                   EqualityComparer<FunctionCommand>.Default.Equals(SelectedFunctionCommand, item.SelectedFunctionCommand);
        }

        private string KeyToSymbol()
        {
            // Numbers above 100 are read as virtual-key codes. Key 112 (VirtualKey.F1) gives
            // "fnF1" and 115 gives "fnF4", while 3 gives "fn3".
            if (Key > 100)
            {
                return "fnF" + (Key - (int)Windows.System.VirtualKey.F1 + 1).ToString();
            }
            else
            {
                return "fn" + Key.ToString();
            }
        }
    }
}
