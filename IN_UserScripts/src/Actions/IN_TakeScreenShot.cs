/*
 * Lets scripts capture the view as a screenshot. The name and optional parent go into
 * AddScreenShotCommand, and after the command runs HarvestResults wraps the first new cubby's toy
 * as NewSnapshot. Save then writes that snapshot's image to a file and reports success as a bool,
 * so it only has an image to write once NewSnapshot has been set.
 */
using System;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Take a screenshot of the view window.")]
    public class IN_TakeScreenShot : ScriptingCommandWithFacade<AddScreenShotCommand>
    {
        /// <summary>
        /// The Name for the snapshot.
        /// </summary>
        [Input("The name for the screenshot.")]
        public string Name { get; set; }
        /// <summary>
        /// The Parent for the snapshot.
        /// </summary>
        [Input("Parent of the screenshot.")]
        public IN_Data Parent { get; set; }
        /// <summary>
        /// The new output snapshot.
        /// </summary>
        [Output("Snapshot created - set after Run().")]
        public IN_Data NewSnapshot { get; private set; }

        protected override void OnSetThisFromCommand(AddScreenShotCommand cmd)
        {
            if (cmd == null)
                return;

            this.Name = cmd.Name;
            var parent = cmd.Toy?.GetViewModel();
            // A command with no toy leaves any existing Parent unchanged rather than clearing it.
            if (parent != null)
                this.Parent = ObjectFactory.Wrap(parent);
        }

        protected override AddScreenShotCommand OnGetCommandFromThis()
        {
            var parent = Parent?.Object;
            // A command is always built here, with a null Toy when there is no parent.
            return new AddScreenShotCommand(Facade) { Name = Name, Toy = ((IExposeToy)parent)?.GetToy() };
        }

        protected override void HarvestResults()
        {
            // Waits for pending changes before the created cubby is read from the command.
            WaitForChanges();


            //populate the created snapshot after running.
            NewSnapshot = _command.FirstNewCubbyCreated.GetToy().Wrap();
        }

        /// <summary>
        /// Save the snapshot to the specified destination.
        /// </summary>
        [ScriptableMethod("Save Snapshot to disk - use after Run().")]
        public bool Save(string filename)
        {
            var saved = false;
            // Null when NewSnapshot is unset, its Object is null, or the toy is not an ImageToy.
            var imgToy = ((IExposeToy)this.NewSnapshot?.Object)?.GetToy() as ImageToy;
            try
            {
                // When imgToy is null the call is skipped and Save still returns true.
                imgToy?.TheImage.Save(filename);
                saved = true;
            }
            catch (Exception)
            {
                //bad filename, etc.
            }

            // Any exception thrown while saving leaves this false.
            return saved;
        }

    }
}
