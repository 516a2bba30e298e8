/*
 * Turns parsed point rows into toys inside a MetrologyBuilding. PointImportResult holds one row's
 * coordinates and group name, and it can build a dynamic preview row.
 * PointImportService.ImportPoints goes through the rows in order. It creates a top-level container
 * when no parent is given and one container per distinct group name. For each row it adds a plain
 * PointToy, a measured TargetToy, or a point construction with a matching play-list measurement
 * entry. Cancellation and progress use the token and reporter held by the base service.
 */
using System; 
using System.Collections.Generic; 
using System.Linq;
using System.Threading;

using GARSALIA.Core;
using GARSALIA.Geometry;

using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Constructions;
 
namespace GARSALIA.Data.Metrology.Import
{
    public class PointImportResult : ImportResultBase
    {
        public NVector Point { get; set; } = new NVector();
        public string GroupName { get; set; }

        /// <summary>
        /// Converts the point from file units to display units once. It then adds only the
        /// requested fields: X, Y and Z as dynamic members, and Name and Folder through the
        /// dictionary interface under localized keys. Ignored adds nothing. If Name or Folder
        /// appears twice, the dictionary Add throws ArgumentException, while a repeated X, Y or Z
        /// simply overwrites its value.
        /// </summary>
        public override object GeneratePreviewForData(List<ImportField> fieldsToPreview, UnitsProfile fileUnits, UnitsProfile displayUnits)
        {
            dynamic result = new System.Dynamic.ExpandoObject();
            var pt = Point.Convert(fileUnits, displayUnits);
            foreach( var field in fieldsToPreview)
            {
                switch (field)
                {
                    case ImportField.Name:
                        (result as IDictionary<String, Object>).Add(Strings.Name, Name); 
                        break;
                    case ImportField.X:
                        result.X = pt.X;
                        break;
                    case ImportField.Y:
                        result.Y = pt.Y;
                        break;
                    case ImportField.Z:
                        result.Z = pt.Z;
                        break;
                    case ImportField.Folder:
                        (result as IDictionary<String, Object>).Add(Strings.Group_Name, GroupName);
                        break;
                }
            }
            return result;
        }
    }

    public class PointImportService : ImportServiceBase
    {
        public PointImportService(CancellationTokenSource cancelToken = null, IUpdateProgress updateProgress = null) : base(cancelToken, updateProgress)
        { }

        /// <summary>
        /// Returns the cubbies it created in order: the new top-level container (if one was made),
        /// each point or construction cubby, and each play-list holder. The per-group containers
        /// are placed in the building but not returned.
        /// </summary>
        public List<Cubby> ImportPoints(MetrologyBuilding building, ImportResults dataToImport, ImportTargetOptions targetOptions, Cubby parent = null)
        {
            var result = new List<Cubby>();
            var pointGroupMap = new Dictionary<string, Cubby>();
            
            // With no parent or the root as parent, a container named after the source is made
            // under the root. It is a point group only for plain points without grouping,
            // otherwise a plain node, and it is given a unique name.
            if (parent is RootCubby || parent is null)
            {
                if (dataToImport.ImportType == ImportType.Points && !dataToImport.ShouldGroupData)
                {
                    parent = building.AddPointGroup(building.Root, dataToImport.SourceName);
                }
                else
                {
                    parent = building.AddNode(building.Root, dataToImport.SourceName);
                }

                Building.GiveToyUniqueNameUsingThingAugmenter(parent.GetToy(), dataToImport.SourceName);
                result.Add(parent);
            }

            var points = dataToImport.Results.OfType<PointImportResult>().ToList();
            for (int i = 0; i < points.Count; i++)
            {
                // Cancellation returns the partial list, and toys already added stay in the
                // building. The progress report that follows counts this pass as the second half
                // of the work. For example, with 10 rows it reports 10/20 for the first row and
                // 19/20 for the last.
                if( _cancelToken?.IsCancellationRequested == true )
                {
                    return result;
                }

                //for progress, add i the equivalent of a saving process.
                _updateProgress?.UpdateProgress((ulong)(i + points.Count), (ulong)(points.Count * 2));


                var currentParent = parent;
                // A null or empty group name puts the row directly under parent. The first row
                // with a given name creates a point group (for Points) or a node (otherwise) and
                // caches it. Later rows with the same name, compared case-sensitively, reuse the
                // cached container. Grouping here happens whether or not ShouldGroupData is set.
                if (!string.IsNullOrEmpty(points[i].GroupName))
                {
                    if (pointGroupMap.ContainsKey(points[i].GroupName))
                    {
                        currentParent = pointGroupMap[points[i].GroupName];
                    }
                    else
                    {
                        if (dataToImport.ImportType == ImportType.Points)
                        {
                            currentParent = building.AddPointGroup(parent, points[i].GroupName);
                        }
                        else
                        {
                            currentParent = building.AddNode(parent, points[i].GroupName);
                        }

                        pointGroupMap.Add(points[i].GroupName, currentParent);
                    }
                }

                // Only a null name is replaced, by the 1-based row number: for example, the third
                // row becomes "3". An empty string is kept as it is.
                var name = points[i].Name ?? (i + 1).ToString();
                // Converts into building units, not the display units the preview uses.
                var pt = points[i].Point.Convert(dataToImport.FileUnits, building.Converter.BuildingUnits);
                
                Toy toSpawn;

                // Wraps the point as a TargetToy with one XYZ observation whose measurement is the
                // target's own point. The instrument is set, and the target is then computed with
                // a throwaway change list.
                if (targetOptions.ImportAsMeasurements)
                {
                    var target = new TargetToy() { Name = name, Point = pt, Normal = null };
                    var inputBucket = target.GetObservationBucketOrAdd();
                    var measObs = new ObservationXyz() { Name = name, Measurement = target.Point };
                    inputBucket.AddChild(new Cubby(measObs));
                    toSpawn = target;
                    measObs.SetInstrument(targetOptions.MeasurementInstrument);
                    target.Compute(new List<SpawnedChange>());
                }
                else
                {
                    toSpawn = new PointToy() { Name = name, Point = pt, Normal = null };
                }

                // The direct cast requires toSpawn to be a PointToy; otherwise it throws
                // InvalidCastException. The construction is placed under its parent before it is
                // given a unique name, and it gets its required children before Compute. Only then
                // is the point renamed from the construction's name and set as its nominal.
                if( dataToImport.ImportType == ImportType.PointFeatures )
                {
                    var pointToy = (PointToy)toSpawn;
                    var geomConstruction = new GeometryConstruction(new PointBehavior()) { Name = name };
                    var constructionCubby = new Cubby(geomConstruction);
                    currentParent.GetToy().Children.Add(constructionCubby);
                    constructionCubby.Parent = currentParent.GetToy();
                    Building.GiveToyUniqueNameUsingThingAugmenter(geomConstruction, name);
                    geomConstruction.MakeRequiredChildren();
                    var spawns = new List<SpawnedChange>();
                    geomConstruction.Compute(spawns);
                    pointToy.Name = string.Format(Strings._0__Nominal, geomConstruction.Name);
                    geomConstruction.SetNominal(pointToy);

                    result.Add(constructionCubby);

                    // Adds a play-list entry that measures the new construction, and returns the
                    // holder of that entry along with the construction.
                    var playMessure = new PlayMeasurementTarget();
                    playMessure.SetMeasurementTarget(geomConstruction);

                    building.AddToy(building.GetPlayListOrAdd(), geomConstruction.Name, playMessure);
                    result.Add(playMessure.GetFirstHolderOfMe());
                }
                else
                {
                    // Unlike the construction path, this adds the cubby by index and notifies the
                    // parent through OnCubbyInserted.
                    var toAdd = new Cubby(toSpawn);
                    var index = currentParent.GetToy().Children.AddAndGetIndex(toAdd);
                    toAdd.Parent = currentParent.GetToy();
                    currentParent.OnCubbyInserted(building, toAdd, index, true);

                    result.Add(toAdd);
                }
            }

            return result;
        }
    }
}
