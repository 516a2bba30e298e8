/*
 * Represents one selectable axis option, made of a vector component and a direction flag, that
 * disables itself when the opposing axis selector has already picked the same component. The
 * opposing selection is read through a delegate, so IsEnabled is recomputed on every read and
 * announced again on each refresh. Equality is by value, so options built separately can still be
 * matched.
 */
using GARSALIA.Core;
using System;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Bindables.Components
{
    public class AxisComponentAndDirectionWrapper : RefreshableVmBase
    {
        private readonly Func<AxisComponentAndDirectionWrapper> _opposingSelectedAxis;

        public AxisComponentAndDirectionWrapper(string label, NVector.Component component, bool reversed,
            Func<AxisComponentAndDirectionWrapper> opposingSelectedAxis)
        {
            _opposingSelectedAxis = opposingSelectedAxis;
            Label = label;
            Component = component;
            Reversed = reversed;
        }

        public string Label { get; }
        public NVector.Component Component { get; }
        public bool Reversed { get; }

        public bool IsEnabled
        {
            get
            {
                // If the opposing selector has nothing selected, the delegate gives null and the
                // lifted comparison below treats null as different from any component, so the
                // option stays enabled.
                var selectedComponent = _opposingSelectedAxis.Invoke()?.Component;
                var expectedCOmponent = Component;
                return selectedComponent != expectedCOmponent;
            }
        }

        public override string ToString()
        {
            return Label;
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // IsEnabled depends on another object's selection, and that selection never raises
            // change on this instance, so the refresh has to announce it.
            RaisePropertyChanged(() => IsEnabled);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AxisComponentAndDirectionWrapper);
        }

        protected bool Equals(AxisComponentAndDirectionWrapper other)
        {
            if (other == null)
            {
                return false;
            }
            // Equality is by value over all three constructor values, which lets two separately
            // built wrappers for the same axis choice compare equal.
            return string.Equals(Label, other.Label) && Component == other.Component && Reversed == other.Reversed;
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that Equals compares. Unchecked lets the multiply by
            // 397 wrap on overflow instead of throwing. A null Label contributes 0.
            unchecked
            {
                var hashCode = (Label != null ? Label.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)Component;
                hashCode = (hashCode * 397) ^ Reversed.GetHashCode();
                return hashCode;
            }
        }
    }
}
