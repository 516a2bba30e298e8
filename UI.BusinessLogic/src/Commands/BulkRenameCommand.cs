/*
 * Bulk-renames toys from a pattern such as "Pt{007}", which yields Pt007, Pt008 and so on.
 * `ParseInput` splits the pattern into prefix, starting number, zero padding and suffix, and
 * `NameIterator` with `NumericStringIterator` produces one name per request.
 * `BulkRenameCommand.Do` snapshots the names of every sibling of the targets and gives the targets
 * GUID names. It then hands each target the next name, appending "*" until the name is unique, and
 * records one `RenameToyCommand` per real change. `Undo` undoes those recorded renames in reverse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using System.Linq;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class BulkRenameCommand : CommandBase
    {
        private readonly string _rawInput;
        private NameIterator _nameIterator;
        /// <summary>
        /// Holds only the renames actually performed; `Undo` relies on it being set by a prior
        /// `Do`.
        /// </summary>
        private List<ICommandBase> _cmds;

        public List<Toy> ToysToRename { get; }


        public BulkRenameCommand(IFacade facade, List<Toy> toysToRename, string rawInput) : base(facade)
        {
            _rawInput = rawInput;
            ToysToRename = toysToRename;
        }

        public override async Task Do()
        {
            // An `ErrorMessage` from parsing aborts the command before any name is touched.
            var info = BulkRenameInputInfo.ParseInput(_rawInput);
            if (info.ErrorMessage != null)
            {
                throw new CommandFailureException(Strings.Could_not_parse_inputs_);
            }

            _nameIterator = new NameIterator(info);

            // Maps each sibling of each target, and any target that appears among those siblings,
            // to its current name; every later step restores names from this map.
            var originalNames = GetSiblingNames(ToysToRename);
            // Every target held by a cubby gets a temporary GUID name first, so the uniqueness check
            // does not see the old names of the toys being renamed.
            RenameToysToGuids(ToysToRename.Where(t => originalNames.ContainsKey(t)).ToList());
            _cmds = new List<ICommandBase>();
            foreach (var toy in ToysToRename)
            {
                // The name is drawn before the skip check, so a target missing from the map still
                // uses up its number and later targets keep their positions.
                var name = _nameIterator.GetNextName();
                if (!originalNames.ContainsKey(toy))
                {
                    continue;
                }
                // Appends "*" until unique, e.g. "Pt001" becomes "Pt001*" and then "Pt001**".
                while (!toy.WillNameBeUniqueInFirstHolderLocation(name))
                {
                    name += "*";
                }

                // Restores the real name first, so `RenameToyCommand` sees the true old name and
                // the comparison below can skip a no-op rename.
                toy.Name = originalNames[toy];
                if (!string.Equals(toy.Name, name))
                {
                    var cmd = new RenameToyCommand(Facade, toy, name, true, false);
                    await DoNestedCommand(cmd);
                    _cmds.Add(cmd);
                }

                // Removing the entry makes a repeated target in `ToysToRename` hit the skip above,
                // and it keeps this toy out of the restore loop that follows.
                originalNames.Remove(toy);
                
            }
            // Siblings that were not renamed still hold their original names; this loop writes
            // those names back.
            foreach (var kvp in originalNames)
            {
                kvp.Key.Name = kvp.Value;
            }

            // Raised after all siblings are restored, so a failed run leaves every name as it was.
            if (!_cmds.Any())
            {
                throw new CommandFailureException(Strings.Nothing_to_be_renamed_);
            }

            RequestDirtSweep();
        }

        private void RenameToysToGuids(List<Toy> toys)
        {
            foreach (var toy in toys)
            {
                toy.Name = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Collects every direct child of the parent of each cubby that holds each toy; the first
        /// name seen for a sibling wins and later duplicates are ignored.
        /// </summary>
        public static Dictionary<Toy, string> GetSiblingNames(List<Toy> toys)
        {
            var dict = new Dictionary<Toy, string>();
            foreach (var toy in toys)
            {
                foreach (var holder in toy.GetCubbiesWhoHoldMe())
                {
                    var container = holder.Parent;
                    var siblings = container.GetDirectChildToys();
                    foreach (var sibling in siblings)
                    {
                        if (!dict.ContainsKey(sibling))
                        {
                            dict.Add(sibling, sibling.Name);
                        }
                    }
                }
            }
            return dict;
        }

        public override async Task Undo()
        {
            // Reverses `_cmds` in place so the renames are undone last-first; the list stays
            // reversed afterwards.
            _cmds.Reverse();
            foreach (var cmd in _cmds)
            {
                await cmd.Undo();
            }
            RequestDirtSweep();
            
        }

        

        public override string Description { get; set; }
    }

    /// <summary>
    /// Parsed form of the rename pattern: text before "{", digits inside, text after "}". Without
    /// braces the whole input becomes the prefix and numbering starts at 1 with no padding.
    /// </summary>
    public class BulkRenameInputInfo
    {
        public string Prefix { get; private set; } = "";
        public string Suffix { get; private set; } = "";
        public int NumericStarting { get; private set; } = 1;
        public int LeadingZeros { get; private set; }
        public string ErrorMessage { get; private set; }

        public static BulkRenameInputInfo ParseInput(string input)
        {
            var retVal = new BulkRenameInputInfo();
            // `IsValidName` returns a non-null value when the name is rejected.
            if (RenameToyUserAction.IsValidName(input) != null)
            {
                retVal.ErrorMessage = Strings.NotAValidNameError;
                return retVal;
            }
            if (!input.Contains('{') || !input.Contains('}'))
            {
                retVal.Prefix = input;
                return retVal;
            }

            // Splits on either brace, so "A{1}B" gives ["A","1","B"]; a pattern with two brace
            // pairs gives five parts and is rejected.
            var parts = input.Split('{', '}');
            if (parts.Length > 3)
            {
                retVal.ErrorMessage = Strings.Invalid_value_;
                return retVal;
            }

            var potentialNumString = parts[1];

            // Negative starting numbers are rejected.
            if (!int.TryParse(potentialNumString, out int value) || value < 0)
            {
                retVal.ErrorMessage = Strings.Value_is_invalid_;
                return retVal;
            }

            int zeroCount = 0;
            // Counts leading zeros but stops before the last character, so "0" gives 0 zeros and
            // "007" gives 2.
            for (int i = 0; i < potentialNumString.Length - 1; i++)
            {
                if (potentialNumString[i] == '0')
                {
                    zeroCount++;
                }
                else
                {
                    break;
                }
            }
            retVal.Prefix = parts[0];
            retVal.NumericStarting = value;
            retVal.Suffix = parts[2];
            retVal.LeadingZeros = zeroCount;
            return retVal;
        }
    }



    public class NameIterator
    {

        private readonly BulkRenameInputInfo _input;
        private NumericStringIterator _numericStringIterator;

        public NameIterator(BulkRenameInputInfo input)
        {
            _input = input;
        }

        /// <summary>
        /// The first call returns the starting number itself; each later call increments first,
        /// giving e.g. 7, 8, 9.
        /// </summary>
        public string GetNextName()
        {
            if (_numericStringIterator == null)
            {
                _numericStringIterator = new NumericStringIterator(_input.NumericStarting, _input.LeadingZeros);
                return _input.Prefix + _numericStringIterator.GetStringBasedOnDecimalValue() + _input.Suffix;
            }
            
            return _input.Prefix + _numericStringIterator.IterateToNextDecimalValue() + _input.Suffix;
        }
    }

    internal class NumericStringIterator
    {
        private readonly double _zeroContainer;
        /// <summary>
        /// Minimum width of the numeric part: the starting number's digit count plus its leading
        /// zeros, e.g. 7 with 2 zeros gives 3.
        /// </summary>
        private int _totalStartDigits;


        private int CurrentValue { get; set; }

        public NumericStringIterator(int startingNumber, int leadingZeros)
        {
            _zeroContainer = 10 * leadingZeros;
            _totalStartDigits = startingNumber.ToString().Length + leadingZeros;
            CurrentValue = startingNumber;
        }

        /// <summary>
        /// Left-pads with zeros to `_totalStartDigits`; wider numbers are not cut, so with width 3,
        /// 8 gives "008", 10 gives "010" and 1000 stays "1000".
        /// </summary>
        public string GetStringBasedOnDecimalValue()
        {
            string inputNumStr = CurrentValue.ToString("D");
            int numStringDigits = inputNumStr.Length;
            int additionalDigitsNeeded = 0;
            if (numStringDigits < _totalStartDigits)
            {
                additionalDigitsNeeded = _totalStartDigits - numStringDigits;
            }
            string zerosStringToInsert = "";
            for (int digits = 0; digits < additionalDigitsNeeded; digits++)
            {
                zerosStringToInsert += "0";
            }

            return inputNumStr.Insert(0, zerosStringToInsert);
        }

        public string IterateToNextDecimalValue()
        {
            CurrentValue += 1;
            return GetStringBasedOnDecimalValue();
        }


    }
}
