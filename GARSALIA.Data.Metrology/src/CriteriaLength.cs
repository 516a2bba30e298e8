/*
 * Marks scalar criteria as lengths, adding no data; copying relies on CriteriaDouble's Set.
 */
using GARSALIA.Core;
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CriteriaLength : CriteriaDouble
    {
        public CriteriaLength()
        {
        }

        public CriteriaLength(CriteriaLength source) : base(source)
        {
        }
    }
}
