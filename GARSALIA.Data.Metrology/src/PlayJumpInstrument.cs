/*
 * Play step that keeps a destination Instrument in a reserved child cubby, alongside the
 * Instrument held as its own data. Setting a destination finds or adds that cubby and places the
 * instrument in it. Setting null empties it, and reading looks the cubby up without adding it.
 * MakePrescribedChild builds that cubby empty and hands any other id to the base class.
 */
using System;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlayJumpInstrument : PlayToyWithData<Instrument>
    {
        //owns PlayJumpInstrumentReservedCubbyType.JUMP_DESTINATION -> toy = Instrument
        public void SetDestinationInstrument( Instrument inst )
        {
            if ( inst == null )
            {
                // A null instrument clears the destination instead of storing null in the cubby.
                RemoveDestinationInstrument();
                return;
            }

            this.GetPrescribedChildOrAdd( ( int )PlayJumpInstrumentReservedCubbyType.JUMP_DESTINATION ).ReplaceToy( inst, true );
        }

        public Instrument GetDestinationInstrument()
        {
            // Returns null when the cubby does not exist yet or holds something other than an
            // Instrument.
            return this.GetPrescribedChild( ( int )PlayJumpInstrumentReservedCubbyType.JUMP_DESTINATION )?.GetToy() as Instrument;
        }

        private void RemoveDestinationInstrument()
        {
            // Uses the find-or-add lookup, so clearing also creates the empty cubby if it was
            // missing.
            var cubby = this.GetPrescribedChildOrAdd( ( int )PlayJumpInstrumentReservedCubbyType.JUMP_DESTINATION );

            cubby?.DetachToy( true );
        }

        public override Cubby MakePrescribedChild( int id )
        {
            Cubby newCubby = null;

            if ( id == ( int )PlayJumpInstrumentReservedCubbyType.JUMP_DESTINATION )
            {
                newCubby = new Cubby( id );
            }

            if ( newCubby != null )
            {
                this.AddChildWithoutToy( newCubby, true );
            }
            else
            {
                newCubby = base.MakePrescribedChild( id );
            }

            return newCubby;
        }

        public PlayJumpInstrument()
        {
        }
    }
}
