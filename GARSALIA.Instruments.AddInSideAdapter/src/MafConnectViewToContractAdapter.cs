/*
 * Exposes the add-in's MAF view to the host as IOnlyMaf. It forwards Alive, the isolation level,
 * the EasyExceptions flag, and the ThrowException, ThrowThreadedException and ActivatePoison calls
 * directly to the view. No member catches or reshapes exceptions, so anything the view throws
 * reaches the host as thrown.
 */
using System.AddIn.Pipeline;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    [AddInAdapter]
    public class MafConnectViewToContractAdapter :
        ContractBase, IOnlyMaf
    {
        private readonly MafConnectAddInView _view;

        /// <summary>
        /// Returns true when the Addin is alive, i.e. has not crashed.
        /// </summary>
        public bool Alive { get { return _view.Alive; } }

        public void AcceptIsolationForExceptionHandling(int level)
        {
            // Only the level is forwarded here; this contract takes no directory arguments.
            _view.AcceptIsolationForExceptionHandling(level);
        }

        public MafConnectViewToContractAdapter(
            MafConnectAddInView view
            )
        {
            this._view = view;
        }

        public bool EasyExceptions
        {
            get { return _view.EasyExceptions; }
        }

        public void ThrowException()
        {
            _view.ThrowException();
        }

        public void ThrowThreadedException()
        {
            _view.ThrowThreadedException();
        }

        public void ActivatePoison()
        {
            _view.ActivatePoison();
        }
    }
}
