/*
 * Holds locale rows and localized text rows, each text keyed by Id with one string field for each
 * supported locale.
 */
using System;

namespace DraviBex.SharedLogic.Defs
{
    [Serializable]
    public class LocaleDef
    {
        public string Id;
        public string Locale;
        public string Name;
    }
    
    [Serializable]
    public class LocalizationDef
    {
        public string Id;
        public string en_US;
        public string ru_RU;
        public string fr_FR;
        public string it_IT;
        public string de_DE;
        public string es_ES;
    }
}
