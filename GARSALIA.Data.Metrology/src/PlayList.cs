/*
 * Holds play steps as children, lists them, and finds the cubby whose step refers to a given data
 * toy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlayList : MetrologyBuildingToy
    {
        public override string DescriptiveName => Strings.Playlist;

        /// <summary>
        /// Sibling children of a playlist may share a name.
        /// </summary>
        public override bool EnforceUniqueSiblingNames => false;

        public IList<PlayToy> GetPlayToys()
        {
            // Children whose toy is not a PlayToy are dropped, and the result is a new list in
            // child order.
            return GetChildren().Select( thing => thing.GetToy() ).OfType<PlayToy>().ToList();
        }

        public Cubby FindPlayToyFromData( MetrologyBuildingToy data )
        {
            if ( data == null )
            {
                return null;
            }

            foreach ( var cubby in GetChildren() )
            {
                if ( cubby is Cubby cub )
                {
                    // Generic classes are invariant, so this matches only steps whose runtime type
                    // is PlayToyWithData<MetrologyBuildingToy> or derives from it, such as
                    // PlayMeasurementTarget. Steps typed on Instrument, Alignment or ReportToy are
                    // skipped.
                    if ( cub.GetToy() is PlayToyWithData<MetrologyBuildingToy> playToy )
                    {
                        if ( playToy.GetData() == data )
                        {
                            // The first match in child order wins.
                            return cub;
                        }
                    }
                }
            }

            return null;
        }

        public PlayList()
        {
        }
    }
}
