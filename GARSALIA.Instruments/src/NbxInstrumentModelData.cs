/*
 * The list-file parser creates this model entry for .NBX paths; it adds a units profile and an
 * initially empty mesh list to the base entry's transforms.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Security.Permissions;

namespace GARSALIA.Instruments
{
    [Serializable()]
    public class NbxInstrumentModelData: InstrumentModelData 
    {

        public UnitsProfile Units { get; set; }
        public IList<NMesh> MeshData { get; set; }

        public NbxInstrumentModelData()
        {
            this.Units = new UnitsProfile();
            this.MeshData = new List<NMesh>();
        }

    }//end Class
}
