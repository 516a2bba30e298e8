/*
 * Read-only GDT criteria detail: its GDTViewModel, an error message and a pass result as display
 * values, and a list of GDTCheckToy items.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public interface ICriteriaDetailGDT
    {
        GDTViewModel GDTViewModel { get; }
        TextValue ErrorMessage { get; }
        BoolValue DidPass { get; }
        List<GDTCheckToy> CheckToys { get; }
    }
}
