// Stand-in for the LMF tracker SDK's error reporting (LMF.Tracker.ErrorHandling): the exception the SDK throws and
// the error/warning/information messages it raises.
using System;

namespace LMF.Tracker.ErrorHandling
{
    public class LmfException : Exception
    {
        public LmfException(int number, string title, string description, string solution = "")
            : base(description)
        {
            Number = number;
            Title = title;
            Description = description;
            Solution = solution;
        }

        /// <summary>A copy of another SDK exception (its number and texts).</summary>
        public LmfException(LmfException other) : this(other.Number, other.Title, other.Description, other.Solution) { }

        public int Number { get; }
        public string Title { get; }
        public string Description { get; }
        public string Solution { get; }
    }

    public class LmfMessage
    {
        public LmfMessage(int number, string title, string description, string solution = "")
        {
            Number = number;
            Title = title;
            Description = description;
            Solution = solution;
        }

        public int Number { get; }
        public string Title { get; }
        public string Description { get; }
        public string Solution { get; }
    }

    public class LmfError : LmfMessage { public LmfError(int n, string t, string d, string s = "") : base(n, t, d, s) { } }
    public class LmfWarning : LmfMessage { public LmfWarning(int n, string t, string d, string s = "") : base(n, t, d, s) { } }
    public class LmfInformation : LmfMessage { public LmfInformation(int n, string t, string d, string s = "") : base(n, t, d, s) { } }
}
