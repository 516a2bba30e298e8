using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Just a toy play area thing for "child things" that are typical of a Play Toy (like DatumApplication).  This allows
    /// the KeyChainLink Uses to work right.
    /// </summary>
    [Serializable()]
    public class PlayToy : MetrologyBuildingToy
    {
        public PlayToy() : base() { }
    }

    // New value added for another toy type with required data
    [Serializable()]
    public abstract class PlayToyWithData<T> : PlayToy
        where T : MetrologyBuildingToy
    {
        // This toy requires data... We want to make it as easy as possible to use this toy
        // because it requires this data.  Because of that, also breaking encapsulation a bit
        // with these more public versions of the child-things:

        public void SetData(T toy)
        {
            // A null argument clears the data slot instead of storing null in it.
            if (toy == null)
            {
                RemoveData();
                return;
            }

            // Slot 13 holds the attached data item. It is created on first use, and any toy
            // already in it is replaced.
            GetPrescribedChildOrAdd(13).ReplaceToy(toy, true);
        }

        private void RemoveData()
        {
            GetPrescribedChildOrAdd(13)?.DetachToy(true);
        }

        public T GetData()
        {
            // This returns null when slot 13 was never created, is empty, or holds a toy that is
            // not a T.
            return GetPrescribedChild(13)?.GetToy() as T;
        }

        // override to add the new ids, then the PrescribedChildIDs need to capture these in a list for use in all the rest of the functions:
        public override Framework.Cubby MakePrescribedChild(int id)
        {
            Framework.Cubby ret = null;

            // Only id 13 is built here. Every other id falls through to the base class, so ids
            // declared higher in the hierarchy still resolve.
            switch (id)
            {
                case 13:
                    ret = new Framework.Cubby(id);
                    break;
            }

            if (ret != null)
            {
                // The cubby is attached empty, and the toy is placed later by ReplaceToy. The
                // change is reported upward so the parent sees the new child.
                AddChildWithoutToy(ret, notify: true);
            }
            else
            {
                ret = base.MakePrescribedChild(id);
            }

            return ret;
        }
    }


    // New value added to show the destination instrument:
    [Serializable()]
    public abstract class PlayToyWithInstrument : PlayToyWithData<Instrument>
    {
        /// <summary>
        /// Passing null clears slot 4. Otherwise the instrument goes into slot 4, which is kept
        /// apart from the data item in slot 13.
        /// </summary>
        public void SetDestinationInstrument(Instrument inst)
        {
            if (inst == null)
            {
                RemoveDestinationInstrument();
                return;
            }

            // otherwise, add or replace the instrument:
            GetPrescribedChildOrAdd(4).ReplaceToy(inst, true);
        }

        public Instrument GetDestinationInstrument()
        {
            return GetPrescribedChild(4)?.GetToy() as Instrument;
        }

        private void RemoveDestinationInstrument()
        {
            GetPrescribedChildOrAdd(4)?.DetachToy(true);
        }

        // override to add the new ids, then the PrescribedChildIDs need to capture these in a list for use in all the rest of the functions:
        public override Framework.Cubby MakePrescribedChild(int id)
        {
            Framework.Cubby ret = null;

            switch (id)
            {
                // Id 4 is handled here. Id 13 and the rest go through the base chain, so this type
                // answers for both 4 and 13.
                case 4:
                    ret = new Framework.Cubby(id);
                    break;
            }

            if (ret != null)
            {
                AddChildWithoutToy(ret, notify: true);
            }
            else
            {
                ret = base.MakePrescribedChild(id);
            }

            return ret;
        }
    }

    /// <summary>
    /// Slot 13 of this toy holds a WatchWindowToy.
    /// </summary>
    [Serializable()]
    public class PlayWatchWindow : PlayToyWithData<WatchWindowToy>
    {
        public PlayWatchWindow() : base() { }
    }

}
