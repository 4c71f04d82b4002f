using System;
using System.Collections.Generic;

namespace LorreNix.Parameters
{
    /// <summary>
    /// One text per language.
    /// </summary>
    [Serializable]
    public class TranslatedTermList
    {
        [Serializable]
        public class TranslatedTerm
        {
            public string language;
            public string text;
        }

        public List<TranslatedTerm> terms = new List<TranslatedTerm>();

        /// <summary>
        /// The text of the given language, or the first text when that language has none.
        /// </summary>
        public string GetText(string language)
        {
            return (terms.Find(x => x.language == language) ?? terms[0]).text;
        }
    }
}
