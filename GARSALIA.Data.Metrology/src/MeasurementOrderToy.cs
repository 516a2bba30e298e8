/*
 * A toy that lists the measurement targets among its children, in child order, and allows siblings
 * with duplicate names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;


namespace GARSALIA.Data.Metrology
{
        [Serializable]
    public class MeasurementOrderToy:MetrologyBuildingToy
    {
        public override string DescriptiveName => Strings.Measurement_Order;

        public override bool EnforceUniqueSiblingNames => false;

        //===================================================================================
        public IList<IMeasurementTarget> GetMeasurementTargets()
        {
            // OfType drops children whose toy is null or not an IMeasurementTarget.
            return GetChildren().Select((Thing thing)=> thing.GetToy()).OfType <IMeasurementTarget>().ToList();
        }
    }
}
