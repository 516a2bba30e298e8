using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
  /// <summary>
  /// Base for dimension behaviors. It builds a computed nominal from the nominal inputs and an
  /// actual from the measured results.
  /// </summary>
  [Serializable]
  public class DimensionBehavior : ConstructionBehavior
  {
    /// <summary>
    /// The type of wind in the beholder. "Dimension","Line"
    /// </summary>
    public override string DescriptiveName
    {
      get { return Strings.Dimension; }
    }
    protected static void RemoveOldActualNode(Construction construction)
    {
      var mb = construction.GetMetrologyBuilding();
      if (mb == null) { return; }
      // Only an actual that is a Node is removed. Other kinds of actual are left in place.
      var currentActualPV = construction.GetActual() as Node;
      if (currentActualPV != null)
      {
        mb.RemoveToy(currentActualPV);
      }
    }

    /// <summary>
    /// Subclasses will override this method, and create the appropriate dimension.
    /// </summary>
    /// <param name="inputToys"></param>
    /// <returns></returns>
    protected virtual PhysicalToy MakeDimension(List<Toy> inputToys)
    {
      return null;
    }

    /// <summary>
    /// Subclasses call BuildNominalAndActualDimension to generate the nominal and actual
    /// versions for measurements and DEV nominals. 
    /// </summary>
    protected virtual Toy BuildNominalAndActualDimension(InputBucket data, Construction construction)
    {
      // The two lists differ: one holds nominal inputs and the other holds measured results,
      // falling back to nominals.
      var inputToys = GetToysToDimension(data, construction);
      PhysicalToy nominalDimension = null;

      // The nominal is built only when all nominal inputs are valid. Otherwise any stale computed
      // nominal is deleted below.
      if (inputToys.measuredToys.Any() && !data.AreAnyPhysicalInputsInvalid(inputToys.measuredToys))
      {
        nominalDimension = MakeDimension(inputToys.measuredToys);
      }

      if (nominalDimension != null)
      {
        nominalDimension.Name = construction.Name + " " + Strings.Computed_Nominal;
        construction.SetComputedNominal(nominalDimension);
      }
      else
      {
        construction.DeleteComputedNominal();
      }

      // An invalid input stops the actual but keeps the nominal that was already set, so the
      // nominal can exist without an actual.
      if (data.AreAnyPhysicalInputsInvalid(inputToys.measurementResults))
      {
        return null; //Errant nodes will prevent measurement from being made
      }

      var actualDimension = MakeDimension(inputToys.measurementResults);
      if (actualDimension == null)
      {
        return null; // null indicates can't be constructed because of the limitations of the inputs
      }

      // The old actual is removed only after the new one is built, so a failed build leaves the
      // previous actual in place.
      RemoveOldActualNode(construction);
      return actualDimension;
    }

    /// <summary>
    /// Evaluate the construction's children, and return the lists that represents
    /// the toys to dimension, and the toys to provide measurements for construction.
    /// </summary>
    protected static (List<Toy> measuredToys, List<Toy> measurementResults) GetToysToDimension(InputBucket data, Construction construction)
    {
      List<Toy> inputs;
      // The lock keeps the reading of the children consistent with other code that locks the same
      // construction.
      lock (construction)
      {
        inputs = data.GetChildToysAndDrillContainers();
      }
      var constructionsAndPhysical = DataExtractionHelpers.GetConstructionsAndIndependantPhysicalToys(inputs);
      var constructions = constructionsAndPhysical.Item1;
      var measurementResults = new List<Toy>();
      var measuredItems = new List<Toy>();
      foreach (Construction c in constructions)
      {
        //Drop the MB's, mirroring BuildFeature, 
        var measureResults = c.GetActual();
        if(measureResults != null)
        {
          measurementResults.Add(measureResults);
        }

        var nomPt = c.GetNominalOrComputedNominal();
        if (nomPt != null)
        {
          measuredItems.Add(nomPt);

          // A construction that has not been measured stands in with its nominal, so the actual
          // can still be computed.
          if (measureResults == null)
          {
            measurementResults.Add(nomPt);
          }
        }

      }
      //Combine independent physical toys such as cylinders, spheres, cad points, etc
      var independantPhysical = new List<Toy>(constructionsAndPhysical.Item2.Select(t => t as Toy));
      measurementResults.AddRange(independantPhysical);

      // With independent physical inputs there is no complete nominal set, so the nominal
      // dimension is skipped.
      if (independantPhysical.Any())
      {
        measuredItems.Clear();
      }


      return (measuredItems, measurementResults);
    }
  }
}
