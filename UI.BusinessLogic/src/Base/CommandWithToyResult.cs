using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;

namespace UI.BusinessLogic.Base
{
    /// <summary>
    /// NewToy is the data of the first created cubby cast to TType; it is null when nothing was
    /// created or the type does not match.
    /// </summary>
    public abstract class CommandWithToyResult<TType> : CommandWithCubbyResultsBase, ICommandWithToyResult where TType : Toy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBase" /> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        protected CommandWithToyResult(IFacade facade) : base(facade)
        {
        }

        /// <summary>
        /// Gets the new toy.
        /// </summary>
        /// <value>
        /// The new toy.
        /// </value>
        public TType NewToy => FirstNewCubbyCreated?.Data as TType;

        /// <summary>
		/// Gets the new toy.
		/// </summary>
		/// <value>
		/// The new toy.
		/// </value>
		public Toy GetToy() => NewToy;
    }
}
