/*
 * Wraps a native scanner library through P/Invoke and turns its callbacks into calls on one static
 * AlrinorTScanScanning parent. Connect registers four managed callbacks, creates the native
 * instance, and blocks for up to five seconds for a connection signal. It then creates the
 * library's event handlers, and every later command passes the static instance pointer that
 * Connect stored. Reflector positions, 6D poses and scan points are rotated by -90 degrees about Z
 * before they reach the parent. Position callbacks are dropped once Disconnect sets the static
 * disconnecting flag or the parent's closing flag is set. The parent, pointer, flags and token
 * sources are static, so all TScanInteractor instances share them.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
  /// <summary>
  /// Signatures the native library calls back into; FPtrScanData marshals its buffer as a fixed
  /// 6000-float array, of which ReceiveScanData reads the first arraySize*3 floats.
  /// </summary>
  public delegate Int32 FPtr(Int32 value);
  public delegate void FPtr3DPos(double x, double y, double z);
  public delegate void FPtr6DPos(double x, double y, double z, double rx, double ry, double rz);
  public delegate void FPtrScanData([param: MarshalAs(UnmanagedType.LPArray, SizeConst = 6000)] float[] pArray, int arraySize);
  public delegate void FPtrScanStatus(int scanStatus);

  /// <summary>
  /// Static P/Invoke bindings that load the DLL by a relative path on first use, so a missing file
  /// surfaces as DllNotFoundException from the first call made, which in Connect is inside its try
  /// block.
  /// </summary>
  public class LibWrap
  {
      /// <summary>
      /// Returns the handle that every other instance call takes; Connect treats IntPtr.Zero as
      /// failure.
      /// </summary>
      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "CreateTScanClass")]
      public static extern IntPtr CreateTScanClass();

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "InitClientWnd")]
      public static extern bool InitClientWnd(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "ConnectScanner")]
      public static extern void ConnectScanner(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "CreateEventHandlers")]
      public static extern Int32 CreateEventHandlers(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "StopScanner")]
      public static extern bool StopScanner(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "SetMeasurementParameter")]
      public static extern bool SetMeasurementParameter(IntPtr instance, Int32 param, float fValue);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "IsLaserLocked")]
      public static extern Int32 IsLaserLocked(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "SetSearchParameters")]
      public static extern bool SetSearchParameters(IntPtr instance, float radius, long timeout);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "SetTargetParameters")]
      public static extern bool SetTargetParameters(IntPtr instance, StringBuilder probeID, long faceID);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "FindReflector")]
      public static extern bool FindReflector(IntPtr instance, double seedMeters);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "RecordPosition")]
      public static extern bool RecordPosition(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "SetPosition")]
      public static extern bool SetPosition(IntPtr instance, double xPos, double yPos, double zPos);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "StartScanner")]
      public static extern bool StartScanner(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "StartScannerMeasurement")]
      public static extern bool StartScannerMeasurement(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "StopScannerMeasurement")]
      public static extern bool StopScannerMeasurement(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "DeleteTScanClass")]
      public static extern void DeleteTScanClass(IntPtr instance);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "CallBackReflectorPos")]
      public static extern Int32 CallBackReflectorPos(FPtr3DPos cb, double x, double y, double z);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "CallBack6DPos")]
      public static extern Int32 CallBack6DPos(FPtr6DPos cb, double x, double y, double z, double rx, double ry, double rz);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "CallBackScanData")]
      public static extern Int32 CallBackScanData(FPtrScanData cb, [param: MarshalAs(UnmanagedType.LPArray, SizeConst = 6000)]float[] pArray, Int32 arraySize);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "CallBackScanStatus")]
      public static extern void CallBackScanStatus(FPtrScanStatus cb, int scanStatus);

      [DllImport(@"TScanInterop\TScan5DLL.dll", EntryPoint = "TestCallBack")]
      public static extern Int32 TestCallBack(FPtr cb, Int32 value);
  }

  internal class TScanInteractor
  {
    /// <summary>
    /// Set by SetParent and read by every callback, so SetParent has to run before Connect
    /// registers the callbacks.
    /// </summary>
    private static AlrinorTScanScanning parent;
    private bool dispatchCreated;

    /// <summary>
    /// Zero until CreateTScanClass returns a handle in Connect; every wrapper method below passes
    /// this shared value unchanged.
    /// </summary>
    public static IntPtr tScanInvokeInstancePtr = new IntPtr(0);
    /// <summary>
    /// Degrees-to-radians factor; dividing a radian angle by it gives degrees, e.g. (π/2) / DTR =
    /// 90.
    /// </summary>
    public static double DTR = Math.PI / 180.0;

    private readonly static ILogIt logger = LogItFactory.Instance.GetLogger("TScanInteractor");
    /// <summary>
    /// True from Disconnect until the next Connect; the two position callbacks return immediately
    /// while it is set.
    /// </summary>
    private static bool disconnecting = false;

    /// <summary>
    /// Held in static fields so the delegates stay reachable and are not collected while the native
    /// side holds pointers to them.
    /// </summary>
    private static FPtr3DPos cb3dPos;
    private static FPtr6DPos cb6dPos;
    private static FPtrScanStatus cbScanStatus;
    private static FPtrScanData cbScanData;

    /// <summary>
    /// ConnectionEventReceived cancels both: the received source ends the Wait in WaitForConnected
    /// early, the wait source ends the polling loop. Neither is replaced here, so after one
    /// cancellation later waits end at once.
    /// </summary>
    public static System.Threading.CancellationTokenSource connectionReceivedTokenSource = new CancellationTokenSource();
    public static System.Threading.CancellationTokenSource connectionWaitTokenSource = new CancellationTokenSource();

    public TScanInteractor()
    {
    }

    public void SetParent(AlrinorTScanScanning _parent)
    {
      parent = _parent;
    }

    #region Callback Funcitons
    /// <summary>
    /// Matches FPtr for TestCallBack; logs the value and returns it plus 3, e.g. 4 gives 7.
    /// </summary>
    public static int DoSomething(Int32 value)
    {
      logger.Debug("\\nCallback called with param: " + value);
      return value + 3;
    }

    public static void ReceiveReflectorPosition(double x, double y, double z)
    {
      if (disconnecting || AlrinorTScanScanning.closing)
      {
        return;
      }

      NVector lockedTargetLocation = new NVector();

      lockedTargetLocation.x = x;
      lockedTargetLocation.y = y;
      lockedTargetLocation.z = z;

      parent.OnReflectorPosition(lockedTargetLocation);
    }

    public static void Receive6DPosUpdate(double x, double y, double z, double rx, double ry, double rz)
    {
      if (disconnecting || AlrinorTScanScanning.closing)
      {
        return;
      }

      // Angles arrive in radians and are converted to degrees before being remapped into the host
      // axis convention.
      NAngleVector vRot = Adjust6DMeasRotationAngles(rx / DTR, ry / DTR, rz / DTR);

      NPoint v = new NPoint();
      v.x = x;
      v.y = y;
      v.z = z;

      // The position gets the same -90 degree Z rotation as scan points so poses and points share
      // one frame, and the rotated point becomes the translation of the pose sent to the parent.
      NTransform zRot90 = new NTransform(0, 0, -90);
      NPoint vPos = zRot90.MultiplyRot(v);

      NTransform tRot = new NTransform(vRot.rX, vRot.rY, vRot.rZ);
      NVector tVec = new NVector(vPos);
      tRot.SetTranslation(tVec);

      parent.On6DPosUpdate(tRot, vPos);
    }

    // TS X = LAS Y,  TS Y = LAS X, TS Z = LAS -Z
    private static NAngleVector Adjust6DMeasRotationAngles(double tsRotX, double tsRotY, double tsRotZ)
    {
      NTransform tsRotation = new NTransform(tsRotX, tsRotY, tsRotZ);
      NTransform tZ = new NTransform(0, 0, -90);
      NTransform t90 = new NTransform(90, 90, 0);

      // The native rotation is pre-multiplied by the -90 degree Z turn and post-multiplied by the
      // (90, 90, 0) rotation, and the Euler angles of the product are returned; swapping the
      // factors gives a different result.
      NTransform ta = tZ * tsRotation * t90;

      return ta.GetRotation();
    }

    public static void ReceiveScanData([param: MarshalAs(UnmanagedType.LPArray, SizeConst = 6000)] float[] pArray,
                                       Int32 arraySize)
    {
      NTransform zRot90 = new NTransform(0, 0, -90);
      NScanLine scanLine = new NScanLine();
      NPoint v2 = new NPoint();

      // Each pass consumes three floats as one point: i advances twice in the body and once in the
      // header, so with arraySize 2 points come from indices 0-2 and 3-5; arraySize therefore
      // counts points, not floats.
      for (int i = 0; i < arraySize * 3; i++)
      {
        v2.x = pArray[i++];
        v2.y = pArray[i++];
        v2.z = pArray[i];

        scanLine.points.Add(zRot90.MultiplyRot(v2));
      }

      parent.OnScanData(scanLine);
    }

    public static void ReceiveScanStatus(Int32 scanStatus)
    {
      // Forwarded without the disconnecting or closing check that the position callbacks apply.
      parent.OnScanStatus(scanStatus);
    }

    #endregion

    /// <summary>
    /// Polls every 10 ms until dispatchCreated becomes true or the token is cancelled.
    /// </summary>
    private async Task CheckForConnected(CancellationToken ct)
    {
      try
      {
        while (!dispatchCreated)
        {
          await Task.Delay(10, ct);
        }
      }
      catch (OperationCanceledException oEx)
      {
        logger.Debug("CheckForConnected Cancelled... " + oEx.Message);
      }
      catch (Exception ex)
      {
        logger.Debug("CheckForConnected Exception..." + ex.Message);
      }
    }

    private void WaitForConnected()
    {
      // The wait token is linked, so ending the poll after the wait leaves the static source usable.
      using (var waitSource = CancellationTokenSource.CreateLinkedTokenSource(connectionWaitTokenSource.Token))
      try
      {
        // Blocks up to 5000 ms on the poll task; if connectionReceivedTokenSource is cancelled,
        // Wait throws OperationCanceledException, which is logged and otherwise treated like a
        // normal return.
        CheckForConnected(waitSource.Token).Wait(5000, connectionReceivedTokenSource.Token);
      }
      catch (OperationCanceledException oEx)
      {
        logger.Debug("WaitForConnected Cancelled... " + oEx.Message);
      }
      catch (Exception ex)
      {
        logger.Debug("WaitForConnected Exception..." + ex.Message);
      }
      finally
      {
        // Cancelling the linked source ends the polling task when the wait ended by timeout, so it
        // does not keep looping after this method returns.
        waitSource.Cancel();
      }
    }

    public static void ConnectionEventReceived()
    {
      // Both sources are cancelled, the wait source first, which stops the poll and releases the
      // blocked Wait in the same call.
      if (connectionWaitTokenSource != null)
      {
        connectionWaitTokenSource.Cancel();
      }

      if (connectionReceivedTokenSource != null)
      {
        connectionReceivedTokenSource.Cancel();
      }
    }

    public bool Connect()
    {
      // Cleared first so that callbacks arriving during setup are delivered rather than dropped.
      disconnecting = false;

      try
      {
        // register callbacks
        cb3dPos = new FPtr3DPos(ReceiveReflectorPosition);
        // Each registration passes the delegate together with sample arguments, and all four
        // callbacks are in place before the native instance is created.
        LibWrap.CallBackReflectorPos(cb3dPos, 1.0, 2.0, 3.0);
        cb6dPos = new FPtr6DPos(Receive6DPosUpdate);
        LibWrap.CallBack6DPos(cb6dPos, 1.0, 2.0, 3.0, 4.0, 5.0, 6.0);
        float[] xx = { 1.0f, 2.0f, 3.0f };
        int yy = 3;
        cbScanData = new FPtrScanData(ReceiveScanData);
        LibWrap.CallBackScanData(cbScanData, xx, yy);
        cbScanStatus = new FPtrScanStatus(ReceiveScanStatus);
        LibWrap.CallBackScanStatus(cbScanStatus, 0);

        // The return values of InitClientWnd and ConnectScanner are ignored; whether Connect
        // succeeds depends only on this handle.
        tScanInvokeInstancePtr = LibWrap.CreateTScanClass();
        LibWrap.InitClientWnd(tScanInvokeInstancePtr);
        LibWrap.ConnectScanner(tScanInvokeInstancePtr);

        WaitForConnected();   // Wait up to 5 seconds for Connection Event Received before continuing...

        // Runs after the wait however it ended: by signal, by cancellation or by the five-second
        // timeout.
        int result = LibWrap.CreateEventHandlers(tScanInvokeInstancePtr);
        logger.Debug("event handlers created ok = " + result);
      }
      catch (System.DllNotFoundException)
      {
        logger.Debug(">>>>>>>Deployment issue - could not find TScanInterop//TScan5DLL.dll<<<<<<<");

        // The pointer keeps its previous value, so Connect returns false unless an earlier call
        // had set it; other exception types propagate to the caller.
        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Deployment issue - could not find TScanInterop//TScan5DLL.dll");
      }
      return tScanInvokeInstancePtr != IntPtr.Zero;
    }

    /// <summary>
    /// Like every wrapper below, this uses the shared static handle and so depends on a prior
    /// successful Connect; the native code is logged and returned unchanged.
    /// </summary>
    public Int32 LockedTarget()
    {
      Int32 lockedTarget = LibWrap.IsLaserLocked(tScanInvokeInstancePtr);
      logger.Info("TargetType " + lockedTarget);

      return lockedTarget;
    }

    public bool SetSearchParameters(float radius, long timeout)
    {
      return LibWrap.SetSearchParameters(tScanInvokeInstancePtr, radius, timeout);
    }

    public bool SetTargetParameters(StringBuilder probeID, long faceID)
    {
      return LibWrap.SetTargetParameters(tScanInvokeInstancePtr, probeID, faceID);
    }

    public bool FindReflector(double seedMeters)
    {
      return LibWrap.FindReflector(tScanInvokeInstancePtr, seedMeters);
    }

    public bool RecordPosition()
    {
      return LibWrap.RecordPosition(tScanInvokeInstancePtr);
    }

    public bool SetPosition(double xPos, double yPos, double zPos)
    {
      return LibWrap.SetPosition(tScanInvokeInstancePtr, xPos, yPos, zPos);
    }

    public bool SetMeasurementParameter(int param, float fValue)
    {
      return LibWrap.SetMeasurementParameter(tScanInvokeInstancePtr, param, fValue);
    }

    public bool StartScanner()
    {
      return LibWrap.StartScanner(tScanInvokeInstancePtr);
    }

    public bool StopScanner()
    {
      // A thrown native error is logged and reported as false, the same result as the library
      // itself returning false.
      try
      {
        return LibWrap.StopScanner(tScanInvokeInstancePtr);
      }
      catch (Exception ex)
      {
        logger.Debug("Exception in StopScanner. " + ex.Message + " " + ex.StackTrace);
      }

      return false;
    }

    public bool StartScannerMeasurement()
    {
      return LibWrap.StartScannerMeasurement(tScanInvokeInstancePtr);
    }

    public bool StopScannerMeasurement()
    {
      try
      {
        return LibWrap.StopScannerMeasurement(tScanInvokeInstancePtr);
      }
      catch (Exception ex)
      {
        logger.Debug("Exception in StopScannerMeasurement. " + ex.Message + " " + ex.StackTrace);
      }

      return false;
    }

    public bool Disconnect()
    {
      // Set before the instance is deleted so that position callbacks arriving during teardown are
      // dropped.
      disconnecting = true;

      try
      {
        LibWrap.DeleteTScanClass(tScanInvokeInstancePtr);
      }
      catch (Exception ex)
      {
        logger.Debug("Exception aborting tscan.\n" + ex.Message + "\n" + ex.StackTrace);
      }

      // Gives the native side three seconds to wind down before matching processes are terminated.
      InsertDelay(3000);

      Process[] processList = Process.GetProcesses();
      foreach (Process process in processList)
      {
        // Process.ToString includes the process name, so this is a substring match on the name;
        // Kill follows CloseMainWindow immediately without waiting for the window to close.
        if (process.ToString().Contains("TScanCol"))
        {
          logger.Info("manually closing process: " + process.ToString());
          process.CloseMainWindow();
          process.Kill();
        }
      }

      // Returns true in every case, including when deletion threw.
      return true;
    }

    private void InsertDelay(int ms)
    {
      // Blocks the calling thread until the timer first elapses; the timer is disposed right after
      // that first signal, so it does not keep firing.
      AutoResetEvent waiter = new AutoResetEvent(false);
      System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
      delayTimer.Elapsed += delegate (object sender, System.Timers.ElapsedEventArgs args) { waiter.Set(); };
      delayTimer.Start();
      waiter.WaitOne();
      delayTimer.Dispose();
    }
  }
}
