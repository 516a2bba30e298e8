/*
 * Contract through which the backplane decides where measured points and clouds go, what target
 * offsets to use, and when a probe scan begins and ends.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;

namespace GARSALIA.Backplane;

public interface IMeasurementPlacement
{

    bool GetMeasuredPointPlacement(ObservationXyz observation, out Toy parent, out string name);
    TargetOffsets GetMeasuredPointTargetOffsets();
    void OnBeginProbeScan();
    void OnEndProbeScan();
    void OnMeasuredPointPlaced(TargetToy newPoint);
    bool GetMeasuredCloudPlacement(out Toy parent, out string name);
    void OnMeasuredCloudPlaced(MeasuredCloudToy newCloud);
}
