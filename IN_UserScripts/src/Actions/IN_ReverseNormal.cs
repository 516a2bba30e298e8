/*
 * Lets a script reverse the normals of several objects. Reading a command rebuilds DataItems by
 * wrapping each toy's view model for this Facade. Building a command maps each wrapped item back
 * to its toy as a PhysicalToy. No command is built when the list is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IN_UserScripts.Actions.Base;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Reverse Normal.")]
    public class IN_ReverseNormal : ScriptingCommandWithFacade<ReverseNormalCommand>
    {
        [Input("The object whose normal is to be reversed.")]
        public List<IN_Data> DataItems { get; set; }

        protected override void OnSetThisFromCommand(ReverseNormalCommand cmd)
        {
            if (cmd == null) return;

            // Each call starts a fresh list, so items from an earlier command never carry over.
            this.DataItems = new List<IN_Data>();

            foreach (PhysicalToy toy in cmd.Toys)
            {
                var data = ObjectFactory.Wrap(toy.GetViewModel(this.Facade));
                this.DataItems.Add(data);
            }
        }


        protected override ReverseNormalCommand OnGetCommandFromThis()
        {
            var toyViews = this.DataItems?.Select(d => d.Object)?.ToList();
            if (toyViews == null || !toyViews.Any()) return null;

            // An item whose toy is not a PhysicalToy becomes a null entry rather than being
            // dropped, so the list keeps the same count as DataItems.
            var toys = toyViews.Select(t => t.GetToy() as PhysicalToy).ToList();
            if (!toys.Any()) return null;

            return new ReverseNormalCommand(this.Facade, toys);
        }
    }
}
