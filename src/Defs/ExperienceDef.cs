/*
 * One row mapping a level number to an experience amount.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class ExperienceDef
    {
        public int Level;
        public int Experience;
    }
}
