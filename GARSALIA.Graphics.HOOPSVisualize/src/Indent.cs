/*
 * Builds the indentation prefix for nested dump output: three spaces per level, cached until the
 * level changes. IndentPushPop pushes in its constructor and pops in Dispose, so a using block
 * keeps each push matched with a pop.
 */
using System;
using System.Text;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class Indent
    {
        const string _indentString = "   ";
        int _indentLevel = 0;
        public void Push()
        {
            _indentLevel++;
            // Setting the cache to null forces ToString to rebuild the prefix.
            _currentFormattedValue = null;
        }
        public void Pop()
        {
            _indentLevel--;
            _currentFormattedValue = null;
            if (_indentLevel < 0) { throw new IndexOutOfRangeException("indent pop without matching push"); }
        }


        /// <summary>
        /// The initial empty string is already correct for level 0; for example, level 2 rebuilds
        /// as six spaces.
        /// </summary>
        private string _currentFormattedValue = "";


        public override string ToString()
        {
            if (_currentFormattedValue == null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < _indentLevel; i++)
                { sb.Append(_indentString); }
                _currentFormattedValue = sb.ToString();
            }
            return _currentFormattedValue;
        }
    }

    internal class IndentPushPop : IDisposable
    {
        Indent _indent;
        public IndentPushPop(Indent indent)
        {
            _indent = indent;
            _indent.Push();
        }
        public void Dispose()
        {
            _indent.Pop();
        }
    }
}
