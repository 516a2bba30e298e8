/*
 * Builds grid tables natively from a grid size, with or without options, and wraps each native
 * result in a new MIGridTable.
 */
namespace ZalviRio.Scanner
{
    using global::System;
    using global::System.Runtime.InteropServices;
    
    /// <summary>Class MIGridTable.</summary>
    public class MIGridTableStatic : IMIGridTableStatic
    {
        
        public virtual unsafe IMIGridTable
        /* IMIGridTable   */ Create(/* System.Double */double
        /* System.Double  */ iGridSize)
        {
            return (new MIGridTable(Module1.CreateGridTable(iGridSize)));
        }
        
        public virtual unsafe IMIGridTable
        /* IMIGridTable   */ Create(/* System.Double */double
        /* System.Double  */ iGridSize, IMGridOptions
        /* IMGridOptions  */ iGridOptions)
        {
            GridOptions* gridOptions = ((GridOptions*)(iGridOptions.get()));
            // The options pointer is dereferenced here, so get() must yield a live GridOptions and
            // not null, or the call fails before the table is created.
            return (new MIGridTable(Module1.CreateGridTable(iGridSize, (*gridOptions))));
        }
    }
}
