/*
 * Scriptable mirrors of the CAD selection types. A selection holds a toy wrapper, a ray and
 * selection details. The details hold a point, a normal, an index, the owning toy's path and an
 * entity wrapper, and the entity wrapper holds highlight and selection flags plus entity details.
 * Each class can be built from its native counterpart, recursing into the nested parts, and its
 * Convert method rebuilds the native object the same way, so a script can read a selection, edit
 * the fields and hand it back.
 */
using System;
using System.Linq;
using System.Resources;
using IN_UserScripts.Data.Base;
using GARSALIA;
using GARSALIA.CAD;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Entity details on the CAD object")]
    public class IN_CADEntityDetails : ScriptableObject
    {
        public IN_CADEntityDetails( string path, string type, IN_Data cadToy)
        {
            Path = path;
            Type = type;
            DataOwner = cadToy?.Object.Wrap();
        }

        public IN_CADEntityDetails(CADModelEntity entity)
        {
            Path = entity.EntityPath;
            Type = entity.TypeOfEntity.ToString();
            // Finds the owning CAD toy by matching each CadToyViewModel's model against the
            // entity's owner and takes the first match; with no current facade the chain yields
            // null.
            var toy = CurrentFacade?.AllToyViewModels
                .OfType<CadToyViewModel>()
                .FirstOrDefault(t => t.Toy.Model == entity.Owner);
            DataOwner = toy.Wrap();
        }
        public string Path { get; set; }
        public string Type { get; set; }
        
        public IN_Data DataOwner { get; set; }

        public CADModelEntity Convert()
        {
            // Type holds an enum name, as produced by ToString in the constructor above; if it
            // fails to parse, type keeps the enum's default value.
            Enum.TryParse(Type, out CADModelEntity.EntityType type);
            // The model comes from DataOwner's toy only when that toy is a CADToy; otherwise null
            // is passed as the model.
            return new CADModelEntity(
                ((DataOwner?.Object.GetToy() as CADToy)?.Model),
                Path,
                type, null);
        }
    }

    [ExposeToScripting(Description = "State details for the selected CAD object")]
    public class IN_CADModelEntityWrapper
    {
        public IN_CADModelEntityWrapper(bool highlight, bool selected, IN_CADEntityDetails details)
        {
            Highlighted = highlight;
            Selected = selected;
            Entity = details;
        }

        public IN_CADModelEntityWrapper(GARSALIA.GraphicsPanes.CADModelEntityWrapper info)
        {
            Highlighted = info.Highlighted;
            Selected = info.Selected;
            // Wraps the nested native entity, so its owner is resolved to a script toy wrapper.
            Entity = new IN_CADEntityDetails(info.Entity);
        }

        public bool Highlighted { get; set; }
        public bool Selected { get; set; }
        public IN_CADEntityDetails Entity { get; set; }

        public GARSALIA.GraphicsPanes.CADModelEntityWrapper Convert()
        {
            return new GARSALIA.GraphicsPanes.CADModelEntityWrapper()
            {
                Entity = Entity.Convert(),
                Highlighted = Highlighted,
                Selected = Selected,
            };
        }
    }

    [ExposeToScripting(Description = "CAD selection details")]
    public class IN_CADSelection : ScriptableObject
    {
        public IN_CADSelection( IN_Data data,
        IN_Ray ray, IN_CADSelectionDetails details)
        {
            Data = data;
            Ray = ray;
            Details = details;
        }

        public IN_CADSelection(ICadComponentSelection selection)
        {
            Data = selection.Toy.Wrap();
            Ray = new IN_Ray(selection.SelRayInWorld);
            Details = new IN_CADSelectionDetails(selection.ComponentInfo);
        }
        public IN_Data Data { get; set; }
        public IN_Ray Ray { get; set; }
        public IN_CADSelectionDetails Details { get; set; }

        public ICadComponentSelection Convert()
        {
            // Data and Ray may be null and are passed through as null, while Details is converted
            // unconditionally.
            return new UI.BusinessLogic.Facade.CadComponentSelection(
                this.Data?.Object.GetToy(), Ray?.Convert(), Details.Convert());
        }
    }
    
    [ExposeToScripting(Description = "CAD specific details for the selected object")]
    public class IN_CADSelectionDetails : ScriptableObject
    {
        public IN_CADSelectionDetails(IN_NVector point, IN_UnitVector normal, IN_CADModelEntityWrapper entity)
        {
            SelectedPoint = point;
            SelectedNormal = normal;
            Entity = entity;
        }

        public IN_CADSelectionDetails(GARSALIA.GraphicsPanes.SelectedObCADModelInfo info)
        {
            // Point and normal are left null when the native info has none.
            SelectedPoint = info.SelectedPointOnModel!=null? new IN_NVector(info.SelectedPointOnModel) :null;
            SelectedNormal = info.SelectedNormalOnModel!=null? new IN_UnitVector(info.SelectedNormalOnModel) : null;
            Entity = new IN_CADModelEntityWrapper(info.SubEntity);
            Index = info.Index;
            // The owning object is kept as its toy path string, or null if it does not expose a
            // toy; Convert passes that path to FindToy.
            Object = (info.Ob as IExposeToy)?.GetToy().GetPath();
        }
        public IN_NVector SelectedPoint { get; set;}
        public IN_UnitVector  SelectedNormal { get; set;}
        public IN_CADModelEntityWrapper Entity { get; set; }
        public int Index { get; set; }
        public string Object { get; set; }

        public GARSALIA.GraphicsPanes.SelectedObCADModelInfo Convert()
        {
            var info = new GARSALIA.GraphicsPanes.SelectedObCADModelInfo();
            info.Index = Index;
            info.Ob =  FindToy(Object);
            info.SelectedNormalOnModel =SelectedNormal?.UnitVector;
            info.SelectedPointOnModel = SelectedPoint?.GetNVector();
            info.SubEntity = Entity.Convert();
            return info;
        }
    }
}
