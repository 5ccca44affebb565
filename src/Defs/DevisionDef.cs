/*
 * Links a division level number to an icon and a text.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class DevisionDef
    {
        public int Level;
        public string Icon;
        public string Text;
    }
}
