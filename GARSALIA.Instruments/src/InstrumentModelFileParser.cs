/*
 * Reads text model-list files and registers each parsed InstrumentModel in a static dictionary
 * keyed by its model identifier. ImportLstFile walks nonblank lines with a counter: the model id
 * comes first, then four resolution values, then the number of entries. Each entry then takes four
 * lines: a model file path, two six-number transform lines and a joint variable line. After the
 * last entry the counter restarts, so one file can hold several model blocks. ModelingDirectory
 * separately resolves a folder beside the executing assembly.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Logging;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace GARSALIA.Instruments
{
    //Used to import the individual model data and store it in a collection 
    //that represents the instrument model.
    public static class InstrumentModelFileParser
    {
        /// <summary>
        /// Cached result of ModelingDirectory; null until the first get computes it.
        /// </summary>
        private static string _modelingDir;
        private static ILogIt logger;

        /// <summary>
        /// The modeling directory is the InstrumentModels directory beside this assembly, which contains subdirectories
        /// associated with particular instruments.
        /// </summary>
        public static string ModelingDirectory
        {
            // Computed once, as a folder named InstrumentModels in the directory of the assembly
            // file holding this class, then reused on every later get.
            get
            {
                if (String.IsNullOrEmpty(_modelingDir))
                {
                    var assembly = Assembly.GetExecutingAssembly();

                    //Get my executable dir and hang on to it before leaving this assembly
                    var assemblyPath = assembly.Location;
                    var executingDirWithLib = Path.GetDirectoryName(assemblyPath);
                    _modelingDir = Path.Combine(executingDirWithLib, @"InstrumentModels");

                }
                return _modelingDir;
            }
        }

        /// <summary>
        /// Runs before any static member is used, so the logger and the shared Model dictionary
        /// exist before ImportLstFile writes into them.
        /// </summary>
        static InstrumentModelFileParser()
        {

            logger = LogItFactory.Instance.GetLogger("InstrumentModelFileParser");

            Model = new GarsaliaThreadSafeDictionary<string, InstrumentModel>();
        }//end construction

        /// <summary>
        /// Shared by all imports; a later block with an existing model id replaces the earlier
        /// entry instead of merging with it.
        /// </summary>
        public static GarsaliaThreadSafeDictionary<string, InstrumentModel> Model { get;  }
        /// <summary>
        /// Returns true only when the whole file parses. Any exception, such as a missing file, a
        /// non-numeric token or a transform line with fewer than six values, is logged and makes it
        /// return false. Models registered before the failure stay in the dictionary, because each
        /// model is stored as soon as its id line is read.
        /// </summary>
        public static bool ImportLstFile(string path)
        {
            bool retVal = true;

            try
            {
                var dir = Path.GetDirectoryName(path);

                InstrumentModel imod = null;
                InstrumentModelData datum = null;
                bool hasInitTransform = false;
                bool hasShiftTransform = false;

                using (StreamReader sr = new StreamReader(path))
                {
                    // datumIter counts nonblank lines within the current block and picks the
                    // switch case; numData holds how many entries are still to be read.
                    int datumIter = 0, numData = 0;
                    String line;
                    char[] delimiter = { ' ' };
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        // Blank lines are skipped before the counter advances, so they may appear
                        // anywhere without shifting the layout.
                        if (line.Length == 0)
                            continue;

                        switch (datumIter)
                        {
                            case 0:
                                {

                                    imod = new InstrumentModel();
                                    imod.ModelId = line;
                                    // Serializes this write with any other code that locks on the
                                    // same dictionary instance.
                                    lock (InstrumentModelFileParser.Model)
                                    {
                                        InstrumentModelFileParser.Model[imod.ModelId] = imod;
                                    }

                                    break;
                                }
                            case 1:
                                {
                                    //Split between spaces
                                    var s = line.Split(' ');
                                    // Split on single spaces keeps empty tokens, so the four
                                    // resolution values must be separated by exactly one space.
                                    // For example, "0.01 0.01 0.02 0.05" adds four doubles, while
                                    // a double space gives an empty token that fails to parse.
                                    // Tokens after the fourth are ignored.
                                    double d = Double.Parse(s[0]
                                        , CultureInfo.InvariantCulture);
                                    imod.Resolution.Add(d);
                                    d = Double.Parse(s[1], CultureInfo.InvariantCulture);
                                    imod.Resolution.Add(d);
                                    d = Double.Parse(s[2], CultureInfo.InvariantCulture);
                                    imod.Resolution.Add(d);
                                    d = Double.Parse(s[3], CultureInfo.InvariantCulture);
                                    imod.Resolution.Add(d);

                                    break;
                                }
                            case 2:
                                {
                                    // A count of zero or less means the default branch never
                                    // stores an entry, and every later line in the file is counted
                                    // but ignored.
                                    numData = Int32.Parse(line);

                                    break;
                                }
                            default:
                                {
                                    // Each entry is read as a small state machine. A null datum
                                    // means the current line is the file path; the two flags then
                                    // mark which transform line has been used; and the fourth line
                                    // completes the entry.
                                    if (datumIter > 0 && numData > 0)
                                    {
                                        //NOTE that we must peek at the path name in order to
                                        //determine the type of model that should be imported.
                                        if (datum == null)
                                        {
                                            // The extension check ignores case through ToUpper. A
                                            // path ending in .nbx or .NBX creates
                                            // NbxInstrumentModelData, and any other extension
                                            // creates CADInstrumentModelData.
                                            if (Path.GetExtension(line).ToUpper() 
                                                == ".NBX")
                                            {
                                                datum = new NbxInstrumentModelData();
                                            }
                                            else 
                                            {
                                                datum = new CADInstrumentModelData();
                                            }

                                            // The path line is taken relative to the list file's
                                            // folder and joined with a backslash.
                                            datum.ModelFile = dir + "\\" + line;

                                        }
                                        else if (hasInitTransform == false)
                                        {
                                            NVector t = new NVector();
                                            NAngleVector r = new NAngleVector();
                                            // RemoveEmptyEntries lets the six values be separated
                                            // by any number of spaces. The values are x y z, then
                                            // rX rY rZ, and extra tokens are ignored.
                                            String[] subString
                                                = line.Split(delimiter
                                                , StringSplitOptions
                                                .RemoveEmptyEntries);
                                            t.x = Double.Parse(subString[0],
                                                CultureInfo.InvariantCulture);
                                            t.y = Double.Parse(subString[1],
                                                CultureInfo.InvariantCulture);
                                            t.z = Double.Parse(subString[2],
                                                CultureInfo.InvariantCulture);
                                            r.rX = Double.Parse(subString[3],
                                                CultureInfo.InvariantCulture);
                                            r.rY = Double.Parse(subString[4],
                                                CultureInfo.InvariantCulture);
                                            r.rZ = Double.Parse(subString[5],
                                                CultureInfo.InvariantCulture);
                                            // The first transform line of an entry fills
                                            // ShiftTransform, which InstrumentBaseModelTransforms
                                            // uses as the CAD group to link transform.
                                            datum.ShiftTransform.SetTranslation(t);
                                            datum.ShiftTransform
                                                .SetRotation(r);
                                            hasInitTransform = true;
                                        }
                                        else if (hasShiftTransform == false)
                                        {
                                            NVector t = new NVector();
                                            NAngleVector r = new NAngleVector();
                                            String[] subString
                                                = line.Split(delimiter
                                                , StringSplitOptions
                                                .RemoveEmptyEntries);
                                            t.x = Double.Parse(subString[0],
                                                CultureInfo.InvariantCulture);
                                            t.y = Double.Parse(subString[1],
                                                CultureInfo.InvariantCulture);
                                            t.z = Double.Parse(subString[2],
                                                CultureInfo.InvariantCulture);
                                            r.rX = Double.Parse(subString[3],
                                                CultureInfo.InvariantCulture);
                                            r.rY = Double.Parse(subString[4],
                                                CultureInfo.InvariantCulture);
                                            r.rZ = Double.Parse(subString[5],
                                                CultureInfo.InvariantCulture);
                                            // The second transform line fills InitialTransform,
                                            // which InstrumentBaseModelTransforms chains as the
                                            // link to previous link transform.
                                            datum.InitialTransform.SetTranslation(t);
                                            datum.InitialTransform.SetRotation(r);
                                            hasShiftTransform = true;

                                        }
                                        else
                                        {
                                            String varLine = line;
                                            // The fourth line is stored as read and the finished
                                            // entry is appended to Models, so entries keep file
                                            // order, which the model treats as distance from the
                                            // base.
                                            datum.JointVarLine = varLine;
                                            imod.Models.Add(datum);
                                            numData--;

                                            //Start again with a new transform.
                                            datum = null;
                                            // Clearing datum and both flags starts the next entry
                                            // at its path line. At a count of zero the counter is
                                            // set to -1, so the increment below makes it 0 and the
                                            // next nonblank line starts a new model block. For
                                            // example, a count of 2 uses 8 entry lines.
                                            hasInitTransform = false;
                                            hasShiftTransform = false;

                                            //If finished, then end the FILE parsing
                                            if (numData == 0)
                                                datumIter = -1; //Next tick up is 0
                                        }


                                    }

                                    break; //Switch break;
                                }
                        }//end switch 
                        datumIter++;
                    }
                    sr.Close();
                }//end ifstream
            }
            catch (Exception ex)
            {
                // Only a debug-level log entry is written, so callers must check the return value
                // to detect a failed import.
                logger.Debug("Import Instrument Model Failure: ", ex);

                retVal = false;
            }

            return retVal;
        }
    }
}
