/*
 * An exception for snippet parsing errors that keeps the failing position and the snippet text.
 * Its Message shows up to 25 characters of the snippet from that position before the base message.
 */
using System;

namespace ClarionCompiler
{
    public class SnippetMemberParsingException : Exception
    {
        private int index;
        private string snippet;
        public SnippetMemberParsingException(string text, int index, string snippet)
            : base(text)
        {
            this.index = index;
            this.snippet = snippet;
        }
        public int Index
        {
            get { return index; }
        }
        public string Snippet
        {
            get { return snippet; }
        }
        public override string Message
        {
            get
            {
                // Takes at most 25 characters and stops at the snippet's end. With a 30-character
                // snippet and Index 10 the excerpt is 20 characters long. Index must lie between 0
                // and Snippet.Length or Substring throws, and an Index equal to the length gives
                // an empty excerpt.
                int length = Math.Min(25, Snippet.Length - Index);
                return "Parsing error at position " + index + "'" + Snippet.Substring(Index, length) + "': " + base.Message;
            }
        }
    }
}
