using System;

using GARSALIA.Core;


namespace GARSALIA.Graphics
{
  /// <summary>
  ///  Represents a viewing camera state.
  /// </summary>
  [Serializable]
  public class CameraState
  {
    /// <summary>
    /// Defaults: 2x2 field, near limit 0, camera at (0,0,-5) looking at the origin with +Y up.
    /// </summary>
    protected double _fieldWidth;
    protected double _fieldHeight;
    protected double _nearLimit;

    protected NVector _position;
    protected NVector _target;
    protected NUnitVector _upVector;

    /// <summary>
    /// View size denominated in model unit.
    /// </summary>
    public double FieldWidth
    {
      get { return _fieldWidth; }
    }

    /// <summary>
    /// View height denominated in model units.
    /// </summary>
    public double FieldHeight
    {
      get { return _fieldHeight; }
    }

    /// <summary>
    /// Near clipping limit denominated in model units.
    /// </summary>
    public double NearLimit
    {
      get { return _nearLimit; }
    }

    /// <summary>
    /// Camera position, denominated in the model coordinates.
    /// </summary>
    public NVector Position
    {
      // Returns a copy, so changing the returned vector leaves this state as it was; null stays
      // null.
      get
      {
        if (_position == null)
          return null;

        return new NVector(_position);
      }
    }

    /// <summary>
    /// Camera tarket point, denominated in the model coordinates.
    /// </summary>
    public NVector Target
    {
      get
      {
        if (_target == null)
          return null;

        return new NVector(_target);
      }
    }

    /// <summary>
    /// Vertical component of the up vector is parallel to the near and far plane.
    /// </summary>
    public NUnitVector UpVector
    {
      get
      {
        if (_upVector == null)
          return null;

        return new NUnitVector(_upVector);
      }
    }

    /// <summary>
    /// The desired distance between the camera position and the view center divided 
    /// by the view width in models units. Empirically tested and computed from 
    /// most pleasant (default) camera ratio.
    /// </summary>
    public const double DesiredDistToFieldWidthRatio = 2.5;

    /// <summary>
    /// Here the camera is 5 units from the target with field width 2, a ratio of 2.5 that matches
    /// DesiredDistToFieldWidthRatio.
    /// </summary>
    public CameraState()
    {
      _fieldWidth = _fieldHeight = 2.0;
      _nearLimit = 0;
      _position = new NVector(0, 0, -5);
      _target = new NVector(0.0, 0.0, 0.0);
      _upVector = new NUnitVector(0, 1, 0);
    }

    /// <summary>
    /// Deep copy of the vectors. A null source returns early, leaving all fields at default values
    /// (zeros and null vectors), not the default-camera values.
    /// </summary>
    public CameraState(CameraState rhs)
    {
      if (rhs == null)
        return;

      this._fieldWidth = rhs._fieldWidth;
      this._fieldHeight = rhs._fieldHeight;
      this._nearLimit = rhs._nearLimit;
      if (rhs._position != null)
        this._position = new NVector(rhs._position);
      else
        this._position = null;
      if (rhs._target != null)
        this._target = new NVector(rhs._target);
      else
        this._target = null;
      if (rhs._upVector != null)
        this._upVector = new NUnitVector(rhs._upVector);
      else
        this._upVector = null;
    }

    public override string ToString()
    {
      return "CameraState: " +
              "Position=" + (_position != null ? _position.ToString() : "null") +
              ", Target=" + (_target != null ? _target.ToString() : "null") +
              ", UpVector=" + (_upVector != null ? _upVector.ToString() : "null") +
              ", FieldWidth=" + FieldWidth.ToString() +
              ", FieldHeight=" + FieldHeight.ToString() +
              ", NearLimit=" + NearLimit.ToString();
    }

    /// <summary>
    /// Reads Position, Target and UpVector without null checks, so it throws if any of them is
    /// null; numbers use the current culture.
    /// </summary>
    public string GetBriefCSVString()
    {
      return "CameraState," +
              FieldWidth.ToString() + "," +
              FieldHeight.ToString() + "," +
              NearLimit.ToString() + "," +
              Position.x.ToString() + "," +
              Position.y.ToString() + "," +
              Position.z.ToString() + "," +
              Target.x.ToString() + "," +
              Target.y.ToString() + "," +
              Target.z.ToString() + "," +
              UpVector.x.ToString() + "," +
              UpVector.y.ToString() + "," +
              UpVector.z.ToString();
    }

    /// <summary>
    /// Returns a camera state calculated from the camera position, view direction and the
    /// up direction camera relation invariants.
    /// </summary>
    /// <param name="cameraPosition">Desired position of the camera in model units.</param>
    /// <param name="viewingDirection">Desired viewing direction in model units.</param>
    /// <param name="upDirection">Desired view up direction in model units.</param>
    /// <param name="fieldSize">Dimension of the view field in model units.</param>
    /// <returns>CameraState object representing camera state calculated from its input parameters</returns>
    public static CameraState GetFreeLookCamera(NVector cameraPosition, NUnitVector viewingDirection,
                                                NUnitVector upDirection, double fieldSize)
    {
      // Target sits fieldSize * 2.5 along the view direction, e.g. fieldSize 4 puts it 10 units
      // from the camera.
      double targetDistance = fieldSize * DesiredDistToFieldWidthRatio;

      // determine model space target position
      NVector tmp = new NVector(viewingDirection);
      // Normalizing first makes the distance independent of the length of the given direction
      // vector.
      tmp.Normalize();
      tmp.Scale(targetDistance);

      NVector targetPosition = cameraPosition + tmp;

      CameraState camera = new CameraState();
      // Width and height are both set to fieldSize, giving a square field; near limit keeps the
      // default 0.
      camera._fieldWidth = camera._fieldHeight = fieldSize;
      camera._position = new NVector(cameraPosition);
      camera._target = targetPosition;
      camera._upVector = new NUnitVector(upDirection);
      return camera;
    }

    /// <summary>
    /// Creates a new CameraState the same as existing one, except 
    /// it is repositioned in view as well as rotated in azimuth and elevation.
    /// It also updates associated camera invariants as necessary.
    /// </summary>
    /// <param name="newCameraPosition">The new camera position to use.</param>
    /// <param name="newViewingDirection">The new viewing direction to use.</param>
    /// <param name="newUpDirection">The new up direction to use.</param>
    public static CameraState GetRepositionedCamera(CameraState existingCam,
      NVector newCameraPosition, NUnitVector newViewingDirection, NUnitVector newUpDirection)
    {
      // Keeps the current camera-to-target distance, so the field width from existingCam still
      // applies after the move.
      double currentTargetDistance = (existingCam.Target - existingCam.Position).Length();

      // determine model space target position
      NVector tmp = new NVector(newViewingDirection);
      tmp.Normalize();
      tmp.Scale(currentTargetDistance);

      NVector newTargetPosition = newCameraPosition + tmp;

      // Copies field sizes and near limit from existingCam and replaces only position, target and
      // up vector.
      return new CameraState(existingCam)
        {
          _position = new NVector(newCameraPosition),
          _target = new NVector(newTargetPosition),
          _upVector = new NUnitVector(newUpDirection),
        };
    }

    /// <summary>
    /// Returns a camera state calculated from the target position, view direction and the
    /// up direction camera relation invariants.
    /// </summary>
    /// <param name="targetPosition">Desired position of the foocus target in model units.</param>
    /// <param name="viewingDirection">Desired viewing direction in model units.</param>
    /// <param name="upDirection">Desired view up direction in model units.</param>
    /// <param name="fieldSize">Dimension of the view field in model units.</param>
    public static CameraState GetTargetedCamera(NVector targetPosition,
      NUnitVector viewingDirection, NUnitVector upDirection, double fieldSize)
    {
      // Camera-to-target distance is fieldSize * 2.5, e.g. fieldSize 2 gives 5.
      double newTargetDistance = fieldSize * DesiredDistToFieldWidthRatio;

      // determine model space target position
      NVector tmp = new NVector(viewingDirection);
      tmp.Normalize();
      // Negative scale moves back from the target against the view direction: target at origin,
      // direction +Z, distance 5 gives the camera at (0,0,-5).
      tmp.Scale(-newTargetDistance);

      NVector newCameraPosition = targetPosition + tmp;

      CameraState camera = new CameraState();
      camera._fieldWidth = camera._fieldHeight = fieldSize;
      camera._position = newCameraPosition;
      camera._target = new NVector(targetPosition);
      camera._upVector = new NUnitVector(upDirection);
      return camera;
    }

    /// <summary>
    /// Creates a new CameraState the same as existing one, except it is moved in to fron of the 
    /// new position but same distance to the target and also takes new viewing and 
    /// up directions from the passed parameters.
    /// </summary>
    /// <param name="newTargetPosition">Desired position of the new focus target in model units.</param>
    /// <param name="newViewingDirection">Desired viewing direction in model units.</param>
    /// <param name="newUpDirection">Desired view up direction in model units.</param>
    public static CameraState GetRetargetedCamera(CameraState existingCam,
      NVector newTargetPosition, NUnitVector newViewingDirection, NUnitVector newUpDirection)
    {
      // Keeps the existing distance so the apparent zoom does not change when the focus point
      // moves.
      double currentTargetDistance = (existingCam.Target - existingCam.Position).Length();

      // determine model space target position
      NVector tmp = new NVector(newViewingDirection);
      tmp.Normalize();
      // Camera is placed behind the new target along the reversed view direction at that same
      // distance.
      tmp.Scale(-currentTargetDistance);

      NVector newCameraPosition = newTargetPosition + tmp;

      return new CameraState(existingCam)
        {
          _position = new NVector(newCameraPosition),
          _target = new NVector(newTargetPosition),
          _upVector = new NUnitVector(newUpDirection)
        };
    }

    /// <summary>
    /// If the CameraState object properties have been incorrectly set. 
    /// We can still ensure that it maintains required invariant that
    /// camera position - view center difference vector is always set to
    /// a reasonable distance as defined by
    /// DesiredDistToFieldWidthRatio constant and all of its dimension associated
    /// quantities are set to positive values.
    /// </summary>
    public CameraState EnsureValid()
    {
      // Works on a copy, so this instance is never changed.
      CameraState defaultCam = new CameraState();
      CameraState retVal = new CameraState(this);

      if (retVal._fieldWidth <= 0)
        retVal._fieldWidth = defaultCam.FieldWidth;
      // Height falls back to the default FieldWidth, which equals the default height of 2.
      if (retVal._fieldHeight <= 0)
        retVal._fieldHeight = defaultCam.FieldWidth;
      // The default near limit is 0, so a non-positive value stays 0 after this step.
      if (retVal._nearLimit <= 0)
        retVal._nearLimit = defaultCam.NearLimit;
      if (retVal._position == null)
        retVal._position = defaultCam.Position;
      if (retVal._target == null)
        retVal._target = defaultCam.Target;
      if (retVal._upVector == null)
        retVal._upVector = defaultCam.UpVector;

      // Exact floating-point comparison, so almost any state is rescaled; the target stays fixed
      // and only the camera moves. E.g. width 4 with the camera 7 units away moves it to 10 units
      // on the same line.
      if ((retVal._position - retVal._target).Length() / retVal._fieldWidth != DesiredDistToFieldWidthRatio)
      {
        double newLen = retVal._fieldWidth * DesiredDistToFieldWidthRatio;
        NVector tmp = retVal._position - retVal._target;
        // If position equals target the difference has zero length, so the default camera's
        // direction from target to position is used instead.
        if (tmp.Length() == 0)
          tmp = defaultCam.Position - defaultCam.Target;
        tmp.Normalize();
        tmp.Scale(newLen);
        retVal._position = retVal._target + tmp;
      }

      return retVal;
    }

    /// <summary>
    /// Builds a state from exact values with copied vectors and no distance or field-size
    /// adjustment.
    /// </summary>
    private static CameraState InnerGetCameraDirect(double fieldWidth, double fieldHeight,
                                                    double nearLimit, NVector position,
                                                    NVector target, NUnitVector upVector)
    {
      return new CameraState
        {
          _fieldWidth = fieldWidth,
          _fieldHeight = fieldHeight,
          _nearLimit = nearLimit,
          _position = new NVector(position),
          _target = new NVector(target),
          _upVector = new NUnitVector(upVector)
        };
    }

    /// <summary>
    /// Returns transform representation of a view as passed into
    /// camera state.
    /// </summary>
    public NTransform GetCameraTransform()
    {
      // Frame with origin at the camera, X axis toward the target and XY plane through the up
      // vector, so X is the view direction and Y the up direction.
      NTransform camXf = new NTransform();
      camXf.SetOrigPtXAxisPtXYPlanePt(Position, Target, Position + UpVector);
      return camXf;
    }


    /// <summary>
    /// Linearly interpolate between 2 camera states.  The 'value' argument should range from 0..1 that is the
    /// 'LERP parameter' that is how much along the path to go from camera state min to max.
    /// </summary>
    public static CameraState LERP(CameraState min, CameraState max, double value)
    {
      //Only LERPable things are FieldWidth and the transform maintained by the camera state.
      double fw = MathUtils.LERP(min.FieldWidth, max.FieldWidth, value);
      // Linear blend: min width 2, max width 6 at value 0.5 gives 4; values outside 0..1 are not
      // clamped here.
      double fh = MathUtils.LERP(min.FieldHeight, max.FieldHeight, value);
      double nearLimit = MathUtils.LERP(min.NearLimit, max.NearLimit, value);

      //Note the camera transform deals with the invariants for up vector orthoganality and target position relationships.
      NTransform newXf = NTransform.LERP(min.GetCameraTransform(), max.GetCameraTransform(), value);

      //Use "free look" camera to regenerate the desired camera state.
      CameraState outStateTemp = GetFreeLookCamera(newXf.GetTranslation(), newXf.GetXAxis(), newXf.GetYAxis(), fw);

      //Now override the computed target, and near limit with the value we computed above. Note that despite the name "AsDirect"
      //the free-look calculation is still applied, so some differences may exist between these values.
      return new CameraState(
        InnerGetCameraDirect(fw, fh, nearLimit, outStateTemp.Position, outStateTemp.Target, outStateTemp.UpVector)
        );
    }
  }
}
