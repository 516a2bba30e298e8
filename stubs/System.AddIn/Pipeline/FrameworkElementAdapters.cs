// Stand-in for System.AddIn.Pipeline.FrameworkElementAdapters (WPF, System.Windows.Presentation.dll): in-process, the
// element itself travels inside the contract; no window handle is made (plain stand-in, WPF does not run on Mono).
using System.AddIn.Contract;
using System.Windows;

namespace System.AddIn.Pipeline
{
    public static class FrameworkElementAdapters
    {
        public static INativeHandleContract ViewToContractAdapter(FrameworkElement root)
        {
            return root == null ? null : new ElementContract(root);
        }

        public static FrameworkElement ContractToViewAdapter(INativeHandleContract nativeHandleContract)
        {
            return (nativeHandleContract as ElementContract)?.Element;
        }

        private sealed class ElementContract : ContractBase, INativeHandleContract
        {
            public ElementContract(FrameworkElement element)
            {
                Element = element;
            }

            public FrameworkElement Element { get; }

            public IntPtr GetHandle()
            {
                return IntPtr.Zero;
            }
        }
    }
}
