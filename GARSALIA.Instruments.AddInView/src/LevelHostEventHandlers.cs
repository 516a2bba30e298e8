/*
 * Host callbacks through which a level add-in reports level readings and level measurements given
 * as transforms.
 */
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class LevelHostEventHandlers
    {
        public abstract void OnLevelChanged(LevelData levelData);

        public abstract void OnLevelMeasurement(NTransform levelMeas);

    }
}
