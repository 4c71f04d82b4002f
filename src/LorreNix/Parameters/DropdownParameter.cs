using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A dropdown's selected index with its options, each translated.
    /// </summary>
    [Serializable]
    public class DropdownParameter
    {
        public int value;
        public List<TranslatedTermList> options = new List<TranslatedTermList>();

        /// <summary>
        /// Each option's text in the given language.
        /// </summary>
        public string[] GetDropdownOptions(string language)
        {
            return options.Select(x => x.GetText(language)).ToArray();
        }
    }
}
