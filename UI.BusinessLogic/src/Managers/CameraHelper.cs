/*
 * Reduces an up direction to its strongest signed world axis, and moves the camera's up vector
 * away from a view direction that lies along it. The up source is taken in this order: the given
 * instrument's Z axis if it has been aligned; when no instrument is passed, the first aligned
 * instrument among the facade's instrument view models; then the fallback vector; then the main
 * pane's current camera up vector.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Graphics;

using System.Composition;
using UI.Interfaces.Managers;
using UI.Settings;
using UI.Interfaces.Settings;
using UI.Interfaces;
using GARSALIA.Logging;
using GARSALIA.Backplane;
using GARSALIA.Instruments.Interface;
using GARSALIA.Instruments;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Collections.Concurrent;
using System.ComponentModel;
using GARSALIA.GraphicsPanes;

using System.Windows;
using System.Runtime.CompilerServices;
using System.Timers;

namespace UI.BusinessLogic.Managers
{
    public static class CameraHelper
    {
        public static NUnitVector GetBestGuessForWorldUpDirection(IFacade facade, Instrument optionalInstrument = null, NUnitVector fallbackUpVector = null)
        {
            NUnitVector fixedUpVector = null;

            // A passed instrument that is not aligned skips the search over other instruments and
            // goes straight to the fallback vector.
            if (optionalInstrument != null)
            {
                if (optionalInstrument.HasBeenAligned)
                {
                    fixedUpVector = optionalInstrument.InstTrans.GetZAxis();
                }
            }
            else
            {
                optionalInstrument = facade.AllToyViewModelsOfType<IInstrumentToyViewModel>().Select(vm => vm.Toy).FirstOrDefault(toy => toy.HasBeenAligned);
                if (optionalInstrument != null)
                {
                    fixedUpVector = optionalInstrument.InstTrans.GetZAxis();
                }
            }

            if (fixedUpVector == null)
            {
                if (fallbackUpVector != null)
                {
                    fixedUpVector = fallbackUpVector;
                }
                else
                {
                    fixedUpVector = facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.GetCameraState().UpVector;
                }
            }

            // Example: if GetDominantComponent reports Y for (0.2, -0.9, 0.3), the sign of -0.9 is
            // -1, so the result is (0, -1, 0).
            NVector.Component dominantComponent = fixedUpVector.GetDominantComponent();
            int dominantSign = Math.Sign(fixedUpVector.GetComponent(dominantComponent));
            NVector newUpVector = new NVector(0, 0, 0);
            newUpVector.SetComponent(dominantComponent, dominantSign);
            return newUpVector.ToUnitVector();
        }

        /// <summary>
        /// Overwrites the up vector's components in place when it lies within 5 of the view
        /// direction, with sign ignored so that opposite directions also count. The view direction
        /// is never changed.
        /// </summary>
        public static void DeconflictViewAndUpDirections(ref NUnitVector desiredViewDirection, ref NUnitVector desiredUpVector)
        {
            if (desiredViewDirection.AngleBetweenIgnoreSign(desiredUpVector) > 5)
            {
                return;
            }
            // An up vector already near world Z cannot be replaced by Z, so it becomes world Y;
            // any other conflicting up vector becomes world Z.
            if (desiredUpVector.AngleBetweenIgnoreSign(new NVector(0, 0, 1)) < 5)
            {
                desiredUpVector.x = 0;
                desiredUpVector.y = 1;
                desiredUpVector.z = 0;
                return;
            }
            desiredUpVector.x = 0;
            desiredUpVector.y = 0;
            desiredUpVector.z = 1;
        }
    }
}
