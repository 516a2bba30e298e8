using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Programs.Commands
{
    /// <summary>
    ///     This is the base class for all <see cref="Command" />s in a program.
    /// </summary>
    [Serializable]
    public abstract class Command : Item
    {
        /// <summary>
        ///     The time to wait for <see cref="Command" /> to start in seconds.
        /// </summary>
        public double TimeOut { get; set; } = 5.0d;

        /// <summary>
        ///     The sibling dependencies of the <see cref="Command" />.
        /// </summary>
        public List<Command> Children { get; set; } = new List<Command>();

        /// <summary>
        ///     The previous dependencies of the current <see cref="Command" />.
        /// </summary>
        public List<Command> Preconditions { get; set; } = new List<Command>();

        /// <summary>
        ///     Indicates if a <see cref="Command" /> will be available when stepping through a programm
        /// </summary>
        public bool KeepWhenPlanning { get; set; }

        /// <summary>
        ///     Indicates if this <see cref="Command" /> should be awaited.
        /// </summary>
        public bool IsSynchronous { get; set; }

        /// <summary>
        ///     Meant to be used in ForkJoin, <see cref="TaskContinuationOption" /> defines how to continue the execution and this Fork
        /// </summary>
        public TaskContinuationOption TaskContinuationOption { get; set; }

        /// <summary>
        ///     Indicates if a <see cref="Command" /> is Enabled. Command will not be executed otherwise.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        ///     Indicates the Line number when rendering InstructionList
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        ///     Indicates if a <see cref="Command" /> has a breakpoint.
        /// </summary>
        public bool HasBreakPoint { get; set; }

        /// <summary>
        ///     Indicates if a <see cref="Command" /> is valid or not etc...
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        ///     Indicates if a <see cref="Command" /> is currently running or not.
        /// </summary>
        public bool IsRunning { get; set; }
    }
}
