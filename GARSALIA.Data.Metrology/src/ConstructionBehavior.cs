using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Data.Metrology
{
  /// <summary>
  /// Base for behaviors that turn a construction's inputs into results, and that hold the settings,
  /// criteria tolerances and nominal overrides used to judge them.
  /// </summary>
  [Serializable]
  public abstract class ConstructionBehavior : IPostDeserialize, ITolerancedCriteriaSet
  {
    #region Static
    /// <summary>
    /// An empty list of construction methods
    /// </summary>
    [field: NonSerialized]
    private static readonly HashSet<ConstructionMethod> NoConstructionMethods = new HashSet<ConstructionMethod>();
    /// <summary>
    /// One logger is shared by every instance. Being static, it is not part of the serialized
    /// state.
    /// </summary>
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConstructionBehavior");
    #endregion

    #region PROPERTIES
    /// <summary>
    /// The backing field is read and written directly, so a derived class that overrides Settings
    /// still finds its settings object here after deserialization.
    /// </summary>
    private ConstructionBehaviorSettings settings;

    /// <summary>
    /// The type of wind in the beholder. "Dimension","Line"
    /// At this level (base class) simply return the name of this class.
    /// This is used for the animated behavior icon in the tree.
    /// </summary>
    public abstract string DescriptiveName { get; }
    public virtual ConstructionBehaviorSettings Settings { get { return settings; } set { settings = value; } }

    /// <summary>
    /// This provides access to generic settings. Normally overridden to also set typed "settings".
    /// Do not override settings accessors to redirect to public member: .NET old binary formatter bug
    /// To determine if scope is allowed, always access "settings" through the interface.
    /// </summary>
    /// <param name="settings"></param>
    /// <returns></returns>
    public virtual bool SetSettings(Object sourceBehavior)
    {
      // Any object that is not a ConstructionBehavior, or that has null Settings, gives false and
      // changes nothing.
      ConstructionBehaviorSettings sourceSettings = (sourceBehavior as ConstructionBehavior)?.Settings;
      if (sourceSettings == null)
      {
        return false;
      }
      else
      {
        // Values are copied into the existing settings object and the reference is not replaced.
        // This throws if settings is null, which PostDeserialize guards against.
        settings.Set(sourceSettings);
        return true;
      }
    }
    #endregion

    #region Construction method handling

    #region Construction method properties
    /// <summary>
    /// The default is Auto, set in the constructor. The last method stays at the enum default until
    /// a build records one.
    /// </summary>
    private ConstructionMethod _desiredConstructionMethod;
    private ConstructionMethod _lastConstructionMethod;

    /// <summary>
    /// Derived constructors run after this one and may replace Settings with a typed subclass.
    /// </summary>
    protected ConstructionBehavior()
        : base()
    {
      Settings = new ConstructionBehaviorSettings();
      _desiredConstructionMethod = ConstructionMethod.Auto;
    }

    /// <summary>
    /// return the set of constructions methods valid for this behavior.
    /// </summary>
    public virtual HashSet<ConstructionMethod> SelectableConstructionMethods { get { return NoConstructionMethods; } }

    /// <summary>
    /// This field is not serialized, so it is null after loading until the owner sets it again.
    /// Callers must check it for null.
    /// </summary>
    [field: NonSerialized]
    public Construction parentConstruction;

    /// <summary>
    /// The construction method desired by the user to be used for the construction that owns this behavior.
    /// If not valid for this construction (See SelectableConstructionMethods), it will be ignored.
    /// If the construction cannot be made by this method, the implementation can use a different one.
    /// </summary>
    public virtual ConstructionMethod DesiredConstructionMethod { get { return _desiredConstructionMethod; } set { _desiredConstructionMethod = value; } }

    /// <summary>
    /// The construction method that was actually used when the construction was made.
    /// We keep track of this because it sometimes informs the developer that "_desiredConstructionMethod"
    /// needs fixing. Sometimes those reasons are due to bugs in tools. As we get more specific, more specific
    /// values might be needed for diagnostics tools.
    /// </summary>
    public virtual ConstructionMethod LastConstructionMethod { get { return _lastConstructionMethod; } set { _lastConstructionMethod = value; } }

    /// <summary>
    /// Returns true if desired or last construction methods match the test value.
    /// This method is useful when conditionally building the criteria and the construction can be made differently.
    /// For example: Behaviors can build dimensions from target input or cylindrical surfaces from far-field targets.
    /// Both will have a criteria of diameter, but they include extra information that is normally defaulted to zero.
    /// As a consequence, when the values are passed through an instrument checker, the tolerances cause the radial
    /// run out to read red or green randomly.  We can get the desired behavior of the UI by only including the criteria
    /// when the method is correct.
    /// </summary>
    public bool EvaluatesToMethod(ConstructionMethod constructionMethod)
    {
      // Either match counts, so a method that was asked for but not used, or used but not asked
      // for, still evaluates true.
      return DesiredConstructionMethod == constructionMethod || LastConstructionMethod == constructionMethod;
    }
    #endregion
    #endregion
    #region Tolerance
    /// <summary>
    /// Tolerances are regenerated from the defaults, so existing CriteriaTolerances are replaced
    /// and not merged.
    /// </summary>
    public virtual void SetDefaultTolerances(double criteriaToleranceLength, double criteriaToleranceAngle, double featureFitTolerance, double featureExtractionTolerance)
    {
      logger.Info($"set default tolerances on behavior {this} : {criteriaToleranceLength}, {criteriaToleranceAngle}, {featureFitTolerance}, {featureExtractionTolerance}");
      ToleranceSet generatedTolerances = GenerateDefaultToleranceSet(criteriaToleranceLength, criteriaToleranceAngle, featureFitTolerance);
      // A behavior with no default tolerances gets an empty set rather than null, so readers never
      // need a null check.
      CriteriaTolerances = generatedTolerances ?? new ToleranceSet();
      // Settings can be null here when called on an object that has been loaded but not yet
      // post-deserialized.
      settings?.SetTolerances(featureFitTolerance, featureExtractionTolerance);
    }

    private ToleranceSet tolerances = new ToleranceSet();
    public virtual ToleranceSet CriteriaTolerances { get { return tolerances; } set { tolerances = value; } }
    #endregion

    private NominalOverrideSet criteriaNominalOverrides = new NominalOverrideSet();
    /// <summary>
    /// Behaviors like feature will store a dictionary of 
    /// nominal overrides for users to  choose from, but other behaviors might 
    /// compute their  criteria nominals and always set this dictionary
    /// </summary>
    public virtual NominalOverrideSet CriteriaNominalOverrides { get { return criteriaNominalOverrides; } set { criteriaNominalOverrides = value; } }

    #region Building
    /// <summary>
    /// The base behavior builds nothing and reports failure. Derived behaviors return true only
    /// when a result was produced.
    /// </summary>
    public virtual bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
    {
      return false;
    }

    /// <summary>
    /// If ConstructAllInputs does not already have actual, it will not generate results.
    /// For some modes (such as perpindicularity where YEncapsulation is the nominal
    /// we need both nominal and actual in order to compute the worst orientation.
    /// 
    /// ConstructAllInput will have already generated nominal if it was there, now we will generate
    /// results without actual, such as YEncapsulation.
    /// </summary>
    public virtual void ComputeResultsRequiringNominalAndActual(Construction construction)
    {
    }
    #endregion

    /// <summary>
    /// This method should be implemented to allow this behavior to display a
    /// pop-up that allows it to make its internal settings.
    /// </summary>
    /// <returns></returns>
    public virtual MetrologyBuildingToy MakeToy()
    {
      return null;
    }

    /// <summary>
    /// Given the data that we're told to build, make the appropriate container objects.
    /// This will be appended to the input bucket.
    /// </summary>
    public virtual void MakeInputContainers(Construction construction)
    {
      // This adds a bucket only if none exists, so calling it more than once is harmless.
      construction.GetInputBucketOrAdd();
    }

    /// <summary>
    /// If not if it can handle more scope than intended, override and return false
    /// </summary>
    public virtual bool HasSingleInputBucket()
    {
      return true;
    }

    /// <summary>
    /// At this level (base class) we cannot determine how to make criteria set without knowing
    /// units and the used axes so simply return null and leave it to the derived classes.
    /// </summary>
    public virtual CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
    {
      return null;
    }

    public virtual ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
    {
      return null;
    }

    /// <summary>
    /// Override behaviors that cannot use targets.
    /// </summary>
    public virtual bool CanUseTargets { get { return true; } }

    /// <summary>
    /// Override behaviors that cannot use clouds
    /// </summary>
    public virtual bool CanUseClouds { get { return true; } }

    /// <summary>
    /// All datum behaviors will override this property, indicating to 
    /// inner workings if this datum is made with a single single measurement
    /// </summary>
    public virtual bool SinglePointMeasurement { get { return false; } }

    /// <summary>
    /// Provides the per point error estimation for the used algorithms to estimate
    /// a simulation of the errors (lf/hf) of the measurement points
    /// </summary>
    /// <param name="weights"></param>
    /// <returns></returns>
    public double[] GetEResiduals(Construction construction, IResidualsWeights weights)
    {
      // Null means the error breakdown is unknown, which is different from empty arrays that mean
      // there is no error of that kind.
      var errors = GetLinearAndAngularErrors(construction);
      if (errors == null) { return null; }
      // Weights of any other type, or null weights, fall back to 1.0 for both the linear and
      // angular parts.
      var linWeight = ((weights as WeightToyLinearAngular)?.LinearWeight) ?? 1.0;
      var angWeight = ((weights as WeightToyLinearAngular)?.AngularWeight) ?? 1.0;

      List<double> retVal = new List<double>();

      // A weight of zero leaves that group out entirely instead of adding zeros, so the length of
      // the result depends on the weights.
      if (linWeight != 0.0 && errors.Item1.Length != 0)
      {
        retVal.AddRange(errors.Item1.Select(d => d * linWeight));
      }
      if (angWeight != 0.0 && errors.Item2.Length != 0)
      {
        double? size = GetSizeForAngleToLinearErrorConversion(construction);
        // Without a known geometry size, angles are converted as if the object were 1 unit in
        // size.
        double objSize = size ?? 1;
        retVal.AddRange(errors.Item2.Select(d =>
                            WeightingTools.GetAngularErrorAsDistance(d, objSize)).Select(dAsLength => dAsLength * angWeight));
      }
      // Linear errors come first, then angular errors converted to distances. Either group may be
      // absent.
      return retVal.ToArray();
    }

    /// <summary>
    /// Return the computed point fit error. Normally overridden by Features.
    /// If the behavior is complex (like dimensions) the total point fit error is probably not
    /// available.
    /// Return null if unknown, zero array if no linear error, and zero array if no angular error.
    /// </summary>
    /// <returns></returns>
    public virtual Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
    {
      return null;
    }

    /// <summary>
    /// Given an actual construction that has been fit, return a double that represents the size of the construction
    /// </summary>
    public double? GetSizeForAngleToLinearErrorConversion(Construction construction)
    {
      // Any missing link in the chain gives null rather than an exception.
      return construction?.GetActualPhysicalToy()?.GetGeometry()?.GetSize();
    }

    #region IPostDeserialize
    /// <summary>
    /// Essential. Set defaults for new parameters.
    /// </summary>
    public virtual void PostDeserialize()
    {
      // Fields that did not exist when older data was saved load as null. They are given defaults
      // here before any use.
      if (settings == null)
      {
        settings = new ConstructionBehaviorSettings();
      }
      if (criteriaNominalOverrides == null)
      {
        criteriaNominalOverrides = new NominalOverrideSet();
      }
    }
    #endregion

    #region Legacy
    /// <summary>
    /// This constructure method is for legacy reasons, existing DSConstuction Methods need to be updated to NonLegacy methods
    /// </summary>
    /// <typeparam name="TLegacyConstructionMethod"></typeparam>
    /// <param name="legacyDesiredConstructionMethod"></param>
    /// <param name="legacyLastConstructionMethod"></param>
    /// <param name="incrementLastConstructionMethod"></param>
    protected void ConvertLegacyConstructionMethodToNonLegacy<TLegacyConstructionMethod>(
      TLegacyConstructionMethod legacyDesiredConstructionMethod, TLegacyConstructionMethod legacyLastConstructionMethod, bool incrementLastConstructionMethod = false)
    {
      // Name order must match declaration order, because the increment below steps to the next
      // declared member.
      var legacyMethodNames = Enum.GetNames(typeof(TLegacyConstructionMethod)).ToList();

      var desiredConstructionMethodString = legacyDesiredConstructionMethod.ToString();
      var lastConstructionMethodString = legacyLastConstructionMethod.ToString();

      // The comparison is done by member name, so it only applies if the legacy enum has a member
      // named Unknown.
      if (desiredConstructionMethodString == "Unknown")
      {
        //All legacy behaviors with a method of "Unknown" should now be a method of "Auto"
        desiredConstructionMethodString = "Auto";
        // This throws if the last method is not a legacy member or is the final one. Enum.Parse
        // also throws if the stepped-to name does not exist in ConstructionMethod.
        if (incrementLastConstructionMethod)
        {
          //Also increment the lastConstructionMethod so the item shows red in the UI.
          lastConstructionMethodString = legacyMethodNames[legacyMethodNames.IndexOf(lastConstructionMethodString) + 1];
        }
      }

      // The mapping is by name, so every legacy name used here must also exist in
      // ConstructionMethod, or Enum.Parse throws.
      DesiredConstructionMethod = (ConstructionMethod)Enum.Parse(typeof(ConstructionMethod), desiredConstructionMethodString);
      LastConstructionMethod = (ConstructionMethod)Enum.Parse(typeof(ConstructionMethod), lastConstructionMethodString);
    }
    #endregion
  }

  #region ConstructionBehaviorSettings
  /// <summary>
  /// Copy values with Set instead of sharing instances, because several behaviors may otherwise end
  /// up holding the same settings object.
  /// </summary>
  [Serializable]
  public class ConstructionBehaviorSettings
  {
    public bool MakeVectorGroupForFit;

    /// <summary>
    /// Set does not copy this field and SetDefaults does not reset it.
    /// </summary>
    public double MaxErrorOutTolerance;

    /// <summary>
    /// Construct with default settings.
    /// </summary>
    public ConstructionBehaviorSettings()
    {
      SetDefaults();
    }

    /// <summary>
    /// Construct as a copy of another settings.
    /// </summary>
    public ConstructionBehaviorSettings(ConstructionBehaviorSettings source)
    {
      // SetDefaults is not called on this path, so fields that Set does not copy keep their type
      // defaults.
      Set(source);
    }


    /// <summary>
    /// Override to set the tolerances on the members that support tolerances
    /// </summary>
    public virtual void SetTolerances(double fitTolerance, double extractionTolerance) { }

    /// <summary>
    /// Set these settings to the values of source. Use this instead of operator= because
    /// the serialization code cannot be trusted when complicated objects are assigned to struct/class members
    /// </summary>
    public virtual void Set(ConstructionBehaviorSettings source)
    {
      // Derived classes add their own fields in an overload. A call through this base signature
      // copies only the base fields.
      MakeVectorGroupForFit = source.MakeVectorGroupForFit;
    }

    /// <summary>
    /// Set the settings to default values. This is the same as Construct but can be called after instances have existed.
    /// It can be overridden by derived classes to reman compatible in case version B introduces memebrs A does not know about
    /// at serialization.
    /// </summary>
    [OnDeserializing]
    protected void SetDefaults(StreamingContext c = default(StreamingContext))
    {
      // Because this runs on OnDeserializing, fields missing from older streams keep this value
      // instead of zero.
      MakeVectorGroupForFit = false;
    }
  }
  #endregion ConstructionBehaviorSettings
}
