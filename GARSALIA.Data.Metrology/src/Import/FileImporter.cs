/*
 * Reads a delimited text file into ImportResults, one result per usable line. ReadData streams
 * lines, skips leading lines, honours a line limit and cancellation, and collects lines into
 * batches. The local ProcessLineList parses each batch in parallel using a culture built from the
 * parse details. It then merges the batch in file order into the shared _results. Parsing of
 * fields goes through GetImportResultForType, SaveFieldToResult and TryParseDouble, which record
 * failures as line numbers in Errors instead of throwing.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology.Import
{
    public class FileImporter
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FileImporter");
        /// <summary>
        /// Shared between ReadData and its local ProcessLineList, so one instance should parse one
        /// file at a time.
        /// </summary>
        private ImportResults _results;
        private FileParseDetails _parseDetails;

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it returns the collected results,
        /// which are partial if Cancelled is set.
        /// </summary>
        public ImportResults ReadData(string filePath, FileParseDetails parseDetails, CancellationTokenSource cancelToken = null, IUpdateProgress updateProgress = null)
        {
            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads()
            };

            if (!File.Exists(filePath)) return null;

            Stopwatch watch = Stopwatch.StartNew();
            _results = new ImportResults
            {
                FileUnits = parseDetails.FileUnits,
                ImportType = parseDetails.ImportType,
                SourceName = Path.GetFileName(filePath),
                ShouldGroupData = parseDetails.FieldsToImport.Contains(ImportField.Folder)
            };

            _parseDetails = parseDetails;

            var lineList = new List<FileLine>();
            
            // The invariant culture is cloned so the file's decimal mark and thousands separator
            // can be applied without touching any shared culture.
            CultureInfo customCultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();

            NumberFormatInfo customNumberInfo = customCultureInfo.NumberFormat;

            customNumberInfo.NumberDecimalSeparator = _parseDetails.GetDecimalMark();
            customNumberInfo.NumberGroupSeparator = _parseDetails.GetThousandsSeperator();
            customCultureInfo.NumberFormat = customNumberInfo;

            using (StreamReader sr = new StreamReader(File.OpenRead(filePath), Encoding.UTF8))
            {
                string line;
                uint lineNumber = 0;
                uint lineNumberLiveData = 0;
                uint batchIndex = 0;

                while ((line = sr.ReadLine()) != null)
                {
                    // lineNumber is 1-based and counts every physical line, including skipped
                    // ones; it is what ends up in Errors.
                    lineNumber++;
                    batchIndex++;

                    // A LinesToImport of 0 means no limit. Otherwise reading stops once the
                    // physical line count passes the limit, so skipped lines count toward it:
                    // skipping 2 with a limit of 10 yields at most 8 data lines.
                    if (_parseDetails.LinesToImport != 0 && _parseDetails.LinesToImport < lineNumber) break;

                    // The first LinesToSkip lines are dropped without any checks.
                    if (lineNumberLiveData < _parseDetails.LinesToSkip)
                    {
                        lineNumberLiveData++;
                        continue;
                    }

                    // On cancellation the loop stops, but lines already queued are still parsed by
                    // the final ProcessLineList.
                    if (cancelToken != null && cancelToken.IsCancellationRequested == true)
                    {
                        _results.Cancelled = true;
                        break;
                    }

                    lineList.Add(new FileLine {lineNumber = lineNumber, textLine = line});

                    // batchIndex also counts skipped lines, so a batch is processed roughly every
                    // 500,001 lines read.
                    if (batchIndex > 500000)
                    {
                        // Reading is reported against twice the stream length, so this stage
                        // reaches only about half of the range: at end of file, Position equals
                        // Length and the ratio is 0.5.
                        updateProgress?.UpdateProgress((ulong) sr.BaseStream.Position, (ulong) (sr.BaseStream.Length * 2));

                        ProcessLineList();

                        batchIndex = 0;
                    }
                }

                // Parses whatever remains after the loop ends, including a partial batch and lines
                // queued before a cancel.
                ProcessLineList();
            }

            logger.Debug($"Completed parsing points - took {watch.Elapsed}");

            return _results;

            // Captures lineList, options, customCultureInfo and _parseDetails from ReadData. Each
            // parallel iteration writes only to its own FileLine, and _results is touched only in
            // the sequential merge afterwards.
            void ProcessLineList()
            {
                logger.Debug($@"Processing {lineList.Count} lines in parallel...");

                Parallel.ForEach(lineList, options, fileLine =>
                {
                    // Blank or whitespace-only lines are skipped without being counted as errors.
                    if (string.IsNullOrWhiteSpace(fileLine.textLine))
                    {
                        return;
                    }

                    // Only the first character is checked, so a line with whitespace before a
                    // comment character is parsed as data.
                    if (_parseDetails.CommentCharacters.Contains(fileLine.textLine.First()))
                    {
                        return;
                    }
                    
                    try
                    {
                        ImportResultBase result = GetImportResultForType(_parseDetails.ImportType);

                        // With space delimiters, runs of two or more spaces collapse to one so
                        // padded columns split correctly: "1.0   2.0" becomes "1.0 2.0".
                        if (_parseDetails.DelimeterType == DelimeterType.Space)
                        {
                            Regex r = new Regex(@"[ ]{2,}");
                            fileLine.textLine = r.Replace(fileLine.textLine, @" ");
                        }
                        
                        string[] values = fileLine.textLine.Split(new [] {_parseDetails.GetDelimiter()}, StringSplitOptions.None);

                        // Fewer values than configured fields marks the line as an error. Extra
                        // trailing values are ignored.
                        if (values.Length < _parseDetails.FieldsToImport.Count)
                        {
                            fileLine.error = true;
                            return;
                        }
                        // Field i is read from column i, so FieldsToImport must list fields in
                        // column order, using Ignored for unwanted columns.
                        for (int i = 0; i < _parseDetails.FieldsToImport.Count; i++)
                        {
                            if (_parseDetails.FieldsToImport[i] == ImportField.Name)
                            {
                                StringHelper.GetFromCSV(ref values[i]);
                                result.Name = values[i];
                            }
                            else if (!SaveFieldToResult(values[i], customCultureInfo, _parseDetails.FieldsToImport[i], ref result))
                            {
                                result = null;
                                fileLine.error = true;
                                break;
                            }
                        }

                        fileLine.result = result;
                    }
                    catch (Exception ex)
                    {
                        // An exception is logged, and the line then gets neither a result nor an
                        // error entry.
                        logger.Error($"Unable to parse line {fileLine.lineNumber}", ex);
                    }
                });

                // Merge back
                foreach (var fileLine in lineList)
                {
                    // The merge runs after the parallel loop, in lineList order, so Results and
                    // Errors stay in file order.
                    if (fileLine.result != null)
                        _results.Results.Add(fileLine.result);

                    if (fileLine.error)
                        _results.Errors.Add(fileLine.lineNumber);
                }

                // Replaces the captured list so the read loop starts filling a fresh batch.
                lineList = new List<FileLine>();
            }
        }

        /// <summary>
        /// Only the three point-style import types produce a result object; any other type gives
        /// null.
        /// </summary>
        private ImportResultBase GetImportResultForType(ImportType type)
        {
            switch (type)
            {
                case ImportType.Points:
                case ImportType.CloudPoints:
                case ImportType.PointFeatures:
                    return new PointImportResult();
            }

            return null;
        }

        /// <summary>
        /// Handles only PointImportResult. X, Y and Z are parsed into Point, Folder becomes
        /// GroupName, and Ignored succeeds without storing anything. Any other field, or a
        /// non-point result, returns false and fails the line.
        /// </summary>
        private bool SaveFieldToResult(string value, CultureInfo customCultureInfo, ImportField field, ref ImportResultBase result)
        {
            if (result is PointImportResult pointResult)
            {
                switch (field)
                {
                    case ImportField.X:
                        return TryParseDouble(value, customCultureInfo, out pointResult.Point.x);
                    case ImportField.Y:
                        return TryParseDouble(value, customCultureInfo, out pointResult.Point.y);
                    case ImportField.Z:
                        return TryParseDouble(value, customCultureInfo, out pointResult.Point.z);
                    case ImportField.Folder:
                        StringHelper.GetFromCSV(ref value);
                        pointResult.GroupName = value;
                        return true;
                    case ImportField.Ignored:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts a leading sign, an exponent, a decimal mark, thousands separators and
        /// surrounding whitespace in the custom culture. With a comma decimal mark and a point
        /// separator, "1.234,5" parses as 1234.5. Failures are logged and return false.
        /// </summary>
        private bool TryParseDouble(string value, CultureInfo customCultureInfo, out double doubleResult)
        {
            if (!double.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowThousands | NumberStyles.AllowTrailingWhite, customCultureInfo, out doubleResult))
            {
                logger.Error("Unable to parse " + value + " as a double");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per-line slot carrying the raw text in and the parsed result and error flag out of the
        /// parallel loop.
        /// </summary>
        private class FileLine
        {
            public uint lineNumber;
            public string textLine;
            public ImportResultBase result;
            public bool error;
        }
    }
}
