/*
 * A scripting command that replaces an instrument's transform with a scaling transform built from
 * the IN_Transform input, inside a GenericCommand run through RunSync. It returns true only when
 * the applied change took place.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using UI.Settings;
using GARSALIA.Data.Metrology;
using IN_UserScripts.Data.Base;
using IN_UserScripts.Data;
using System;

namespace IN_UserScripts.Actions
{
	/// <summary>Set Instrument Transform.</summary>
	[ExposeToScripting(Description = "Set Instrument Transform.")]
	public class IN_SetInstrumentTransform : Base.ScriptableCommand
	{
		[Input("The instrument.")]
		public IN_Data Instrument { get; set; }

		[Input("Instrument transform.")]
		public IN_Transform Transform { get; set; }


		[Run("Push the transform to the instrument.")]
		public override bool Run()
		{
			// This is set inside OnDo and read after RunSync returns, and it stays false unless
			// the toy is an Instrument.
			var bSuccess = false;
			RunSync(new GenericCommand(this.Facade)
			{
				OnDo = async () =>
				{
					if (!(Instrument?.Object is IToyViewModel tvm))
					{
						return;
					}

					Toy toy = tvm.GetToy();
					switch (toy)
					{
						case Instrument instrument:
							instrument.InstTrans = new NScalingTransform(this.Transform.GetNTransform());
							tvm.Facade.Building.OnThingChangedAutoCancel(instrument);
							bSuccess = true;
							break;
						default:
							return;
					}
					// This line is reached only through the Instrument case, since every other
					// path returns first.
					tvm.Facade.RequestDirtSweep();
				}
			});
			return bSuccess;
		}
	}
}
