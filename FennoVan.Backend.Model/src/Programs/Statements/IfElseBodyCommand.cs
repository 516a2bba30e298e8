/*
 * Container command for one branch of an IfCommand, marked as the else branch by a boolean flag.
 * The flag is loaded from the data item, written back on Convert and updated from property-change
 * messages. Its setter is internal, so code in other assemblies changes the flag only through
 * conversion or messages.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Commands;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Statements
{
    /// <summary>
    /// Every IfCommand names its bodies "If Body" and "Else Body", so these names repeat across a
    /// program.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(Core.Data.Programs.Statements.IfElseBodyCommand))]
    public class IfElseBodyCommand : Command
    {
        bool _isElseBody;

        internal IfElseBodyCommand(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal IfElseBodyCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is Core.Data.Programs.Statements.IfElseBodyCommand ifCommand)) return;

            _isElseBody = ifCommand.IsElseBody;
        }

        #region Overrides of Item

        /// <summary>
        /// The default matches the if branch; IfCommand sets both body names itself.
        /// </summary>
        public override string DefaultName => "If Body";

        #region Overrides of Item

        public override bool IsLeaf => false;

        #endregion

        #endregion

        #region Properties

        public bool IsElseBody
        {
            get => _isElseBody;
            internal set => Set(ref _isElseBody, value, nameof(IsElseBody));
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Statements.IfElseBodyCommand ifCommand)
            {
                ifCommand.IsElseBody = IsElseBody;
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(IsElseBody):
                    // Unboxing cast: a null or non-bool value throws.
                    _isElseBody = (bool)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
