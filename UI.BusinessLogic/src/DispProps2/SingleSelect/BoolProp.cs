/*
 * A tri-state boolean data property. Reads go straight to DataSource, while writes run a change
 * command in the background and then notify and revalidate.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.DispProps2.Abstract;

namespace UI.BusinessLogic.DispProps2.SingleSelect
{
    public class BoolProp : DataProp<bool, bool?>
    {
        public BoolProp(Func<object> target, Func<bool?> dataSource) : base(target, dataSource, false)
        {
        }

        public bool? DisplayValue
        {
            get { return DataSource(); }
            set
            {
                // A null from a tri-state control is turned into false, so GetCommand always gets
                // a definite value.
                if (!value.HasValue)
                    value = false;

                // PropertyChanged is raised only after the command has run, so a rebinding read of
                // DataSource comes after the change.
                Task.Run(async () =>
                {
                    var command = GetCommand(value.Value);
                    if (command != null) await command.Run();

                    RaisePropertyChanged();
                    Validator?.Revalidate();
                });
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(DisplayValue));
        }

        /// <summary>
        /// Null marks sources that hold different values.
        /// </summary>
        protected override bool? ValueToReturnIfRepresentsDifferentValues => null;
    }
}
