/*
 * Turns a typed cell text into a number with a hand-written recursive-descent parser.
 * ParseExpression builds a Parser over the text, and ParseSum, ParseProduct, ParseFactor,
 * ParseNumber and ApplyUnit then call one another. Each of them moves one shared cursor forward
 * through the text. Any FormatException raised at any depth ends the parse and becomes a null
 * result with the invalid-value message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GARSALIA.Core;
using UI.Localization;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// Reads what the user typed in a number cell: an arithmetic expression (+ - * / and
    /// parentheses) whose numbers are in the profile's display units. A length or angle number may
    /// carry a unit ("25.4mm", "1 in", "90deg"); it is converted to the profile's units.
    /// </summary>
    public static class ArithmeticParser
    {
        /// <summary>
        /// Keys are matched case-insensitively, so "MM" works like "mm". ApplyUnit looks up the
        /// whole run of letters, so "mm" never matches "m".
        /// </summary>
        private static readonly Dictionary<string, UnitOfLength.UnitType> LengthUnits = new Dictionary<string, UnitOfLength.UnitType>(StringComparer.OrdinalIgnoreCase)
        {
            { "mm", UnitOfLength.UnitType.Millimeter }, { "cm", UnitOfLength.UnitType.Centimeter }, { "m", UnitOfLength.UnitType.Meter },
            { "km", UnitOfLength.UnitType.Kilometer }, { "in", UnitOfLength.UnitType.Inch }, { "\"", UnitOfLength.UnitType.Inch },
            { "ft", UnitOfLength.UnitType.Foot }, { "'", UnitOfLength.UnitType.Foot }, { "yd", UnitOfLength.UnitType.Yard },
            { "um", UnitOfLength.UnitType.Micron }, { "µm", UnitOfLength.UnitType.Micron },
        };

        /// <summary>
        /// Whole-run lookup keeps "mrad" apart from "rad".
        /// </summary>
        private static readonly Dictionary<string, UnitOfAngle.UnitType> AngleUnits = new Dictionary<string, UnitOfAngle.UnitType>(StringComparer.OrdinalIgnoreCase)
        {
            { "deg", UnitOfAngle.UnitType.Degree }, { "°", UnitOfAngle.UnitType.Degree }, { "rad", UnitOfAngle.UnitType.Radian },
            { "mrad", UnitOfAngle.UnitType.MilliRadians }, { "gon", UnitOfAngle.UnitType.Gons },
        };

        /// <summary>
        /// The value of the expression, or null with errorMessage saying why. With allowUnits false
        /// a number followed by a unit is refused; floorResults rounds the result down;
        /// allowEmptyAndSpacesOnly lets blank text stand for 0.
        /// </summary>
        public static double? ParseExpression(this string input, out string errorMessage, UnitType unitType, UnitsProfile unitsProfile = null,
            bool allowUnits = true, bool floorResults = false, bool allowEmptyAndSpacesOnly = false)
        {
            errorMessage = null;
            // With allowEmptyAndSpacesOnly false, blank text is refused before any parsing.
            if (string.IsNullOrWhiteSpace(input))
            {
                if (allowEmptyAndSpacesOnly)
                {
                    return 0;
                }
                errorMessage = Strings.Invalid_value_;
                return null;
            }

            var parser = new Parser(input, unitType, unitsProfile, allowUnits);
            try
            {
                var value = parser.ParseSum();
                parser.SkipSpaces();
                // Leftover text makes the input invalid. For "3 4", ParseSum returns 3, no
                // operator follows, and the cursor stops at "4".
                if (!parser.AtEnd)
                {
                    throw new FormatException();
                }
                // Double arithmetic raises no exception on division by zero, so "1/0" (infinity)
                // and "0/0" (NaN) are refused here.
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    throw new FormatException();
                }
                // Flooring rounds toward negative infinity: -2.5 becomes -3.
                return floorResults ? Math.Floor(value) : value;
            }
            catch (FormatException)
            {
                errorMessage = Strings.Invalid_value_;
                return null;
            }
        }

        /// <summary>The same, in the units of a formatter (e.g. the facade's units profile).</summary>
        public static double? ParseExpression(this string input, out string errorMessage, UnitType unitType, GARSALIA.Data.Metrology.IDisplayFormatter formatter,
            bool allowUnits = true, bool floorResults = false, bool allowEmptyAndSpacesOnly = false)
            => ParseExpression(input, out errorMessage, unitType, formatter?.UnitsProfile, allowUnits, floorResults, allowEmptyAndSpacesOnly);

        private sealed class Parser
        {
            private readonly string _text;
            private readonly UnitType _unitType;
            private readonly UnitsProfile _profile;
            private readonly bool _allowUnits;
            /// <summary>
            /// The cursor only moves forward, and every parsing method reads and advances this same
            /// position.
            /// </summary>
            private int _pos;

            public Parser(string text, UnitType unitType, UnitsProfile profile, bool allowUnits)
            {
                _text = text;
                _unitType = unitType;
                _profile = profile;
                _allowUnits = allowUnits;
            }

            public bool AtEnd => _pos >= _text.Length;

            public void SkipSpaces()
            {
                while (!AtEnd && char.IsWhiteSpace(_text[_pos]))
                {
                    _pos++;
                }
            }

            /// <summary>
            /// Spaces are skipped even when the character does not match. The character is consumed
            /// only when it matches.
            /// </summary>
            private bool Take(char c)
            {
                SkipSpaces();
                if (!AtEnd && _text[_pos] == c)
                {
                    _pos++;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The loop keeps operators left-associative: "10-2-3" gives (10-2)-3 = 5.
            /// </summary>
            public double ParseSum()
            {
                var value = ParseProduct();
                while (true)
                {
                    if (Take('+')) value += ParseProduct();
                    else if (Take('-')) value -= ParseProduct();
                    else return value;
                }
            }

            private double ParseProduct()
            {
                // Products are parsed below sums, so "2+3*4" gives 14.
                var value = ParseFactor();
                while (true)
                {
                    if (Take('*')) value *= ParseFactor();
                    else if (Take('/')) value /= ParseFactor();
                    else return value;
                }
            }

            private double ParseFactor()
            {
                // Signs nest through recursion: "--3" gives 3 and "-(2+1)" gives -3.
                if (Take('-')) return -ParseFactor();
                if (Take('+')) return ParseFactor();
                if (Take('('))
                {
                    var inner = ParseSum();
                    // A missing closing parenthesis, as in "(2+1", makes the input invalid.
                    if (!Take(')')) throw new FormatException();
                    return inner;
                }
                // A parenthesised group gets no unit. In "(2+3)mm" the "mm" stays unread, so
                // ParseExpression rejects the input.
                return ParseNumber();
            }

            private double ParseNumber()
            {
                SkipSpaces();
                var start = _pos;
                // Digits, dots and commas are gathered into one token, and the culture parse below
                // decides what the separators mean.
                while (!AtEnd && (char.IsDigit(_text[_pos]) || _text[_pos] == '.' || _text[_pos] == ','))
                {
                    _pos++;
                }
                // An "e" counts as an exponent only after digits and before a digit or sign. "2e3"
                // gives 2000. In "2em" the "e" is left for the unit reader. "1e+" with no digits
                // still makes the token "1e+", which fails to parse.
                if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E') && _pos > start
                    && _pos + 1 < _text.Length && (char.IsDigit(_text[_pos + 1]) || _text[_pos + 1] == '-' || _text[_pos + 1] == '+'))
                {
                    _pos += 2;
                    while (!AtEnd && char.IsDigit(_text[_pos])) _pos++;
                }
                var token = _text.Substring(start, _pos - start);
                // An empty token, as in "*3" or "()", is invalid. The current culture is tried
                // first. A token written with the invariant decimal point parses through the
                // fallback when the current culture's separator differs.
                if (token.Length == 0 ||
                    !(double.TryParse(token, NumberStyles.Float, CultureInfo.CurrentCulture, out var number)
                      || double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
                {
                    throw new FormatException();
                }
                return ApplyUnit(number);
            }

            private double ApplyUnit(double number)
            {
                SkipSpaces();
                var start = _pos;
                // Spaces may stand between the number and its unit, so "1 in" reads like "1in".
                // Quotes, the degree sign and the micro sign count as unit characters.
                while (!AtEnd && (char.IsLetter(_text[_pos]) || _text[_pos] == '"' || _text[_pos] == '\'' || _text[_pos] == '°' || _text[_pos] == 'µ'))
                {
                    _pos++;
                }
                var unit = _text.Substring(start, _pos - start);
                if (unit.Length == 0)
                {
                    return number;
                }
                // A unit is refused when units are turned off or there is no profile to convert
                // into.
                if (!_allowUnits || _profile == null)
                {
                    throw new FormatException();
                }
                // The unit must belong to the cell's kind: "90deg" in a length cell fails here. A
                // matching unit is converted from the typed unit into the profile's unit.
                if (_unitType == UnitType.Length && LengthUnits.TryGetValue(unit, out var lengthUnit))
                {
                    return UnitOfLength.Convert(number, lengthUnit, _profile.LengthUnits);
                }
                if (_unitType == UnitType.Angle && AngleUnits.TryGetValue(unit, out var angleUnit))
                {
                    return UnitOfAngle.Convert(number, angleUnit, _profile.AngleUnits);
                }
                throw new FormatException();
            }
        }
    }
}
