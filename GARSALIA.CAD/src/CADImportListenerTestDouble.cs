/*
 * Listener stub whose properties only hold values. Each progress report replaces CompletedEvent
 * with a new, already-signalled ManualResetEvent and ignores both the percentage and Completed.
 */
namespace GARSALIA.CAD
{
    public class CADImportListenerTestDouble : ICADImportListener
    {
        public string FileName
        {
            get;
            set;
        }

        public bool KeepRunning
        {
            get;
            set;
        }

        public System.Threading.ManualResetEvent CompletedEvent
        {
            get ;
            set;
        }

        public int Completed { get; set;}

        public void PercentComplete(uint per)
        {
            CompletedEvent = new System.Threading.ManualResetEvent(true);
        }
    }
}
