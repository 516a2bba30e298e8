/*
 * Error item that groups child error items in a list created along with it.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class ErrorItemWithItems : ErrorItem
    {
        public GarsaliaThreadSafeList<ErrorItem> ErrorList = new GarsaliaThreadSafeList<ErrorItem>();
    }
}
