/*
 * Keeps a thread-safe list of logged commands together with one string built from their
 * interpreted text. Each SnippetDetail interprets its command on its first ToString and caches the
 * result. SnippetDetails records each detail's offset and length in the combined string as details
 * are added, and cuts the span out or rebuilds the string on removal. Changes raise
 * PropertyChanged for SnippetsString and Count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Scripting.Annotations;
using UI.Scripting.Interfaces.Services;

namespace UI.Scripting.Models
{
    public class SnippetDetail
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SnippetDetail");

        private string _interpretation;
        private readonly ILanguageInterpreter _languageInterpreter;
        private readonly string _language;

        /// <summary>
        /// The language name is used only in the error message logged when interpretation fails.
        /// </summary>
        public SnippetDetail(ILanguageInterpreter interpreter, string language = "Python")
        {
            _language = language;
            _languageInterpreter = interpreter;
        }

        public int ScriptIndex { get; set; }
        public int ScriptLength { get; set; }

        public ILoggableCommand Command { get; set; }

        /// <summary>
        /// Interprets once and caches; on failure the interpreter's output, or an empty string if
        /// that is null, is cached, so later calls do not retry.
        /// </summary>
        public override string ToString()
        {
            if (_interpretation == null &&
                !_languageInterpreter.InterpretForLog(Command.Command, out _interpretation))
            {
                logger.Error($"Unable to interpret command {Command.Command.GetType()} for {_language}");
                _interpretation = _interpretation ?? "";
            }

            return _interpretation;
        }
    }

    public class SnippetDetails : GarsaliaThreadSafeList<SnippetDetail>, INotifyPropertyChanged, ISnippetDetails
    {
        /// <summary>
        /// While set, OnPropertyChanged raises nothing, so RemoveAll can send a single pair of
        /// notices after its loop.
        /// </summary>
        bool _repressPropChanged = false;

        private string _snippetString = "";

        /// <summary>
        /// The empty default handler lets Invoke run without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        private ILanguageInterpreter _languageInterpreter;

        public SnippetDetails(ILanguageInterpreter interpreter)
        {
            _languageInterpreter = interpreter;
        }

        /// <summary>
        /// Appends the text with no separator, unlike AddRange, which adds a newline after each
        /// entry.
        /// </summary>
        public new void Add(SnippetDetail detail)
        {
            lock (this)
            {
                base.Add(detail);

                var s = detail.ToString();
                detail.ScriptLength = s.Length;
                // The offset is the current length, so for a 10-character string a new snippet
                // gets index 10.
                detail.ScriptIndex = _snippetString.Length;

                _snippetString += s;

                OnPropertyChanged(nameof(SnippetsString));
                OnPropertyChanged(nameof(Count));
            }
        }

        public new void AddRange(IEnumerable<SnippetDetail> details)
        {
            lock (this)
            {
                // The sequence is materialised once so the same items are both added and walked
                // for offsets.
                var enumerable = details as IList<SnippetDetail> ?? details.ToList();
                base.AddRange(enumerable);

                foreach (var d in enumerable)
                {
                    // The newline counts in the length: a 5-character snippet at index 10 gets
                    // length 6, and the next starts at 16.
                    var s = d + "\n";
                    d.ScriptLength = s.Length;
                    d.ScriptIndex = _snippetString.Length;

                    _snippetString += s;
                }

                OnPropertyChanged(nameof(SnippetsString));
                OnPropertyChanged(nameof(Count));
            }
        }

        public new bool Remove(SnippetDetail detail)
        {
            lock (this)
            {
                if (!base.Remove(detail))
                    return false;

                int start = detail.ScriptIndex;
                int length = detail.ScriptLength;

                // A span reaching past the end, such as start 15 and length 8 in a 20-character
                // string, makes the whole string be rebuilt from the remaining details with fresh
                // offsets and no separators.
                if (start + length > _snippetString.Length)
                {
                    _snippetString = "";

                    foreach (var d in this)
                    {
                        var s = d.ToString();
                        d.ScriptLength = s.Length;
                        d.ScriptIndex = _snippetString.Length;

                        _snippetString += s;
                    }
                }
                else
                    _snippetString = _snippetString.Remove(start, length);

                OnPropertyChanged(nameof(SnippetsString));
                OnPropertyChanged(nameof(Count));

                // Reached only when the detail was actually in the list.
                _languageInterpreter.DecrementCount();
                return true;
            }
        }

        /// <summary>
        /// Runs each match through Remove with notices held back, and returns how many matches were
        /// passed to Remove.
        /// </summary>
        public new int RemoveAll(Predicate<SnippetDetail> detail)
        {
            lock (this)
            {
                var items = this.Where(d => detail(d));

                _repressPropChanged = true;

                int count = 0;
                foreach (var d in items)
                {
                    // Remove takes the same lock again, which Monitor allows on the owning thread.
                    Remove(d);
                    count++;
                }

                _repressPropChanged = false;

                OnPropertyChanged(nameof(SnippetsString));
                OnPropertyChanged(nameof(Count));
                return count;
            }
        }

        new public void Clear()
        {
            base.Clear();
            _snippetString = "";
            _languageInterpreter.Reset();

            OnPropertyChanged(nameof(SnippetsString));
            OnPropertyChanged(nameof(Count));

        }


        public override string ToString()
        {
            return _snippetString;
        }



        public string SnippetsString => ToString();
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (!_repressPropChanged)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
