using System;
using GARSALIA.Core;

namespace GARSALIA.CAD
{
    /// <summary>
    /// A reference to one face, edge or poly-brep in a CAD model, identified by its owner and path.
    /// </summary>
    [Serializable]
    public class CADModelEntity
    {
        /// <summary>
        /// Gets the owner of the  this cad model entities
        /// </summary>
        public CADModel Owner { get; protected set; }

        /// <summary>
        /// Gets the entity path of the this cad model entities
        /// </summary>
        public string EntityPath { get; protected set; }

        /// <summary>
        /// Numeric values may be stored or exchanged, so keep them stable.
        /// </summary>
        public enum EntityType{
            Invalid  = 0, 
            Face     = 1,
            Edge     = 2,
            PolyBrep = 3,
        }
            
        /// <summary>
        /// Gets the entity type 
        /// </summary>
        public EntityType TypeOfEntity { get; protected set; }

        /// <summary>
        /// Gets or sets the geometry extraction results
        /// </summary>
        public CADGeometryExtractResults ExtractResults { get; set; }

        public CADModelEntity(CADModel owner, string entityPath, EntityType typeOfEntity,
                              CADGeometryExtractResults extractResults)
        {
            Owner = owner;
            EntityPath = entityPath;
            TypeOfEntity = typeOfEntity;
            ExtractResults = extractResults;
        }

        public bool IsSameEntity(CADModelEntity otherEntityObj)
        {
            // The owner is compared by reference. Throws if otherEntityObj is null.
            if (Owner != otherEntityObj.Owner)
            {
                return false;
            }
            if (EntityPath == null &&
                otherEntityObj.EntityPath != null)
            {
                return false;
            }
            if (otherEntityObj.EntityPath == null &&
                EntityPath != null)
            {
                return false;
            }
            // Two null paths on the same owner count as the same entity.
            if (EntityPath == null && 
                otherEntityObj.EntityPath == null)
            {
                return true;
            }
            // The path comparison ignores case, so "Face1" and "face1" match.
            if (String.Compare(EntityPath, otherEntityObj.EntityPath, true) != 0)
            {
                return false;
            }
            return true;
        }
    }
}
