/*
 * Extends the segmented metrology file format with one extra segment, serialized by
 * BinarySerializerFacade and registered under the key FacadeKey.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Facade;

public class SegmentedFacadeFile : SegmentedMetrologyFile
{
    public const string FacadeKey = "FacadeKey";
    protected override Dictionary<string, ISerializer> GetCustomSegmentSerializers()
    {
        var segs = base.GetCustomSegmentSerializers();
        // A null result from the base becomes an empty dictionary; Add throws if the base already
        // registered FacadeKey.
        if(segs is null)
        {
            segs = new Dictionary<string, ISerializer>();
        }
        segs.Add(FacadeKey, new BinarySerializerFacade());
        return segs;
    }

}
