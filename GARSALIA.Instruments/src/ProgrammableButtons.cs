using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// Class contains a collection of dictionaries, of the number of buttons available per instrument, that defines the name
    /// of the function, and which button is associated with the function. In addition, the hit type is available either as
    /// a short click, a long hold, or a double click.
    /// </summary>
    [Serializable]
    public class ProgrammableButtons
    {
        /// <summary>
        /// One logger is shared by all instances and is used only by TraceOut.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ProgrammableButtons");

        /// <summary>
        /// Gets the name
        /// </summary>
        public string name { get; private set; }
        /// <summary>
        /// Maps a name to each physical button; keys come from the constructor's buttonIDs or from
        /// Set.
        /// </summary>
        private Dictionary<string, ProgrammableButton> buttons; // dictionary to hold all of the buttons available for a device
        /// <summary>
        /// Maps a function name to its assigned button; a new function holds a default button 0
        /// with shortClick.
        /// </summary>
        private Dictionary<string, ProgrammableButton> functions; // dictionary to hold the functions of the available buttons of a device

        public ProgrammableButtons(string _name, Dictionary<string, ProgrammableButton> buttonIDs)
        {
            name = _name;
            buttons = new Dictionary<string,ProgrammableButton>();
            // Entries are copied into a new dictionary, but the ProgrammableButton objects are
            // shared with the caller; duplicate keys throw.
            foreach (KeyValuePair<string, ProgrammableButton> button in buttonIDs) { buttons.Add(button.Key, button.Value); }                      
            functions = new Dictionary<string,ProgrammableButton>();
        }
        public ProgrammableButtons()
        {
            name = "Not Set";
            buttons = new Dictionary<string,ProgrammableButton>();
            functions = new Dictionary<string,ProgrammableButton>();
        }
        
        /// <summary>
        /// Get number of available buttons associated with functions
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfButtons() { return buttons.Count; }

        /// <summary>
        /// Get list of currently available functions
        /// </summary>
        /// <returns></returns>
        public List<ProgrammableButton> GetAvailableButtons()
        {
            // A button counts as available when no function holds an equal button by number and
            // hit type.
            return buttons.Where(r => !functions.Values.Contains(r.Value)).Select(r => r.Value).ToList();            
        }

        /// <summary>
        /// Set a button with a particular function
        /// </summary>
        /// <param name="buttonIDandType"></param>
        /// <param name="functionName"></param>
        /// <returns></returns>
        public bool SetButtonFunction(ProgrammableButton buttonIDandType, string functionName) 
        {          
            // The function must already exist through AddFunction; this method never creates one.
            if (!functions.ContainsKey(functionName))  // not an available function
                return false;
            if (!buttons.ContainsValue(buttonIDandType)) // not an available button
                return false;

            // If another function already holds this button, that function is reset so one button
            // never drives two functions.
            if (functions.ContainsValue(buttonIDandType))
            {
                string previousFunctionName = null;
                foreach (KeyValuePair<string, ProgrammableButton> function in functions)
                {
                    if (function.Value == buttonIDandType) { previousFunctionName = function.Key; }
                }
                if (previousFunctionName != null)
                {
                    // The previous function gets a new button 0 with its hitType kept; the held
                    // object is shared with the buttons dictionary and the caller, so it is not changed.
                    functions[previousFunctionName] = new ProgrammableButton(0, functions[previousFunctionName].hitType);
                }                
            }
            
            // The caller's instance is stored directly, so later edits to it also change this
            // mapping.
            functions[functionName] = buttonIDandType;
            return true;
        }

        /// <summary>
        /// Attempts to get the function associated with a button
        /// </summary>
        /// <param name="buttonIDandType"></param>
        /// <param name="functionName"></param>
        /// <returns></returns>
        public bool GetFunctionAssociatedWithButton(ProgrammableButton buttonIDandType, out string functionName)
        {
            functionName = "";
            foreach (KeyValuePair<string, ProgrammableButton> function in functions)
            {
                // Uses value equality, so any button with the same number and hit type matches;
                // the first match in enumeration order wins.
                if (function.Value == buttonIDandType)
                {
                    functionName = function.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the button associated with a function name
        /// </summary>
        /// <param name="functionName"></param>
        /// <returns></returns>
        public ProgrammableButton GetButtonAssociatedWithFunctionName(string functionName) 
        {            
            ProgrammableButton pb = new ProgrammableButton(); // zeroing out 
            if (functionName == null) { return pb; }             
            // When the name is missing, TryGetValue sets pb to null, so callers get the default
            // button only for a null name and null for an unknown name.
            functions.TryGetValue(functionName, out pb);
            return pb;
        }

        /// <summary>
        /// Adds a function 
        /// </summary>
        /// <param name="functionName"></param>
        /// <returns></returns>
        public bool AddFunction(string functionName)
        {
            // A null name throws here from ContainsKey.
            if (functions.ContainsKey(functionName)) { return false; }

            ProgrammableButton pb = new ProgrammableButton();
            functions.Add(functionName, pb);
            return true;
        }
        /// <summary>
        /// Removes a function
        /// </summary>
        /// <param name="functionName"></param>
        /// <returns></returns>
        public bool RemoveFunction(string functionName)
        {
            if (!functions.ContainsKey(functionName)) { return false; }
            functions.Remove(functionName);
            return true;
        }

        /// <summary>
        /// Add a list of functions
        /// </summary>
        /// <param name="buttonFunctions"></param>
        /// <returns></returns>
        public bool AddFunctions(List<string> buttonFunctions)
        {
            if (buttonFunctions == null) { return false; }
            if (buttonFunctions.Count <= 0) { return false; }

            // Duplicates are skipped without error, so the result is true for any non-empty list.
            foreach (string function in buttonFunctions) { AddFunction(function); }
            return true;
        }

        /// <summary>
        /// Sets the instance of this class
        /// </summary>
        /// <param name="set"></param>
        public void Set(ProgrammableButtons set)
        {
            // Both dictionaries are rebuilt from the source, but the button objects are shared
            // between the two instances.
            name = set.name;
            if (buttons == null)
                buttons = new Dictionary<string, ProgrammableButton>();
            else
                buttons.Clear();
            foreach (KeyValuePair<string, ProgrammableButton> button in set.buttons) { buttons.Add(button.Key, button.Value); }

            if (functions == null)
                functions = new Dictionary<string, ProgrammableButton>();
            else
                functions.Clear();
            foreach (KeyValuePair<string, ProgrammableButton> function in set.functions) { functions.Add(function.Key, function.Value); }
        }

        /// <summary>
        /// Writes out this class
        /// </summary>
        public void TraceOut()
        {
            logger.Debug("Programmable Buttons:");
            logger.Debug(name);
            foreach (KeyValuePair<string, ProgrammableButton> button in buttons)
            {
                logger.Debug("  Mfcr Name " + button.Key + " button ID " + button.Value.buttonNum.ToString() + " button hit type " + button.Value.hitType.ToString());
            }
            logger.Debug(" Functions:");
            foreach (KeyValuePair<string, ProgrammableButton> function in functions)
            {
                logger.Debug("  Name " + function.Key + " button ID " + function.Value.buttonNum.ToString() + " button hit type " + function.Value.hitType.ToString());
            }
        }

        /// <summary>
        /// Writes out this class for release. Sometimes we cannot see the console output
        /// in release, so we could print out the log messages to a string so we can 
        /// copy and paste to a message dialog for viewing.
        /// </summary>
        public void TraceOutRelease()
        {
            // The text is built but never returned or logged, and button lines have no newline
            // between them.
            string str = ("Programmable Buttons ");
            str += name + ":\n";
            str += " Buttons:\n";
            foreach (KeyValuePair<string, ProgrammableButton> button in buttons)
            {
                str += "  Mfcr Name " + button.Key + " button ID " + button.Value.buttonNum.ToString() + " button hit type " + button.Value.hitType.ToString();
            }
            str += " Functions:\n";
            foreach (KeyValuePair<string, ProgrammableButton> function in functions)
            {
                str += "  Name " + function.Key + " button ID " + function.Value.buttonNum.ToString() + " button hit type " + function.Value.hitType.ToString();
            }
        }

    }
}
