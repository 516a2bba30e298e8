/*
 * Keeps a list of SelectableTarget entries and tracks the chosen one through each entry's
 * lastSelected flag. SetSelected clears every flag and then sets it on each entry whose name
 * matches, so entries sharing a name all end up marked, while the getters return the first marked
 * entry. When none is marked, the name getter gives an empty string, the index getter 0 and
 * GetSelected null.
 */
using System;
using System.Diagnostics;

namespace GARSALIA.Instruments
{
    [Serializable]
    [DebuggerDisplay("{ToString()}")]
    public class SelectableTargets
    {
        public System.Collections.Generic.List<SelectableTarget> targets; // collection of available targets

        public SelectableTargets()
        {
            targets = new System.Collections.Generic.List<SelectableTarget>();
        }
        public System.Collections.Generic.List<string> GetNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (SelectableTarget target in targets)
            {
                // An entry whose name was never set adds null here.
                names.Add(target.name);
            }
            return names;
        }
        public string GetLastSelectedName()
        {
            foreach (SelectableTarget target in targets)
            {
                if (target.lastSelected)
                {
                    return target.name;
                }
            }
            return "";
        }
        public int GetLastSelectedIndex()
        {
            // The method returns 0 both when nothing is marked and when the list is empty, so
            // callers cannot tell either case apart from the first entry being selected.
            for (int ii = 0; ii < targets.Count; ii++)
            {
                if (targets[ii].lastSelected)
                {
                    return ii;
                }
            }
            return 0;
        }
        public bool SetSelected(string name)
        {
            // This first pass checks that the name exists, so an unknown name returns false and
            // leaves the current selection untouched.
            bool IsTargetFound = false;
            foreach (SelectableTarget target in targets)
            {
                if (target.name == name)
                {
                    IsTargetFound = true;
                }
            }
            if (!IsTargetFound)
            {
                return false;
            }
            foreach (SelectableTarget target in targets)
            {
                target.lastSelected = false;

                if (target.name == name)
                {
                    target.lastSelected = true;
                }
            }
            return true;
        }
        public SelectableTarget GetSelected()
        {
            foreach (SelectableTarget target in targets)
            {
                if (target.lastSelected)
                {
                    return target;
                }
            }
            return null;
        }
        public override string ToString()
        {

            string str = "";
            foreach (SelectableTarget st in targets)
            {
                string strsss = ("Name: " + st.name + " Planar Offset: " + st.planarOffset.ToString() + " Radial Offset: " + st.radialOffset.ToString()
                    + " Last Selected=" + st.lastSelected.ToString()
                    + " Manual ADM Offset=" + st.manualADMOffset.ToString()
                    + " Needs Manual ADMO ffset Set=" + st.needsManualADMOffsetSet.ToString() + "\n");

                str += strsss;
            }
            // An empty list leaves str empty, so this message replaces it.
            if (targets.Count <= 0)
            {
                str = "No SelectableTargets found.";
            }
            return str;
        }
    }
}
