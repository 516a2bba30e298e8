using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.Licensing.ViewModels
{
    /// <summary>
    /// A view-model whose own properties carry validation rules ([Required] and the like). IsValid
    /// is worked out again on every property change, and OnIsValidChanged runs when it flips.
    /// </summary>
    public abstract class ValidationViewModelBase : GarsaliaLightVmBase
    {
        bool? _isValid;

        public bool IsValid => _isValid ?? (_isValid = Validate()).Value;

        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);
            if (propertyName == nameof(IsValid))
                return;

            bool isValid = Validate();
            if (isValid == _isValid)
                return;

            _isValid = isValid;
            base.RaisePropertyChanged(nameof(IsValid));
            OnIsValidChanged();
        }

        protected virtual void OnIsValidChanged()
        {
        }

        /// <summary>Checks only the properties that carry validation attributes.</summary>
        bool Validate() => GetType().GetProperties()
            .Select(p => new { Property = p, Rules = p.GetCustomAttributes<ValidationAttribute>(true).ToList() })
            .Where(p => p.Rules.Count > 0)
            .All(p => Validator.TryValidateValue(p.Property.GetValue(this), new ValidationContext(this) { MemberName = p.Property.Name }, null, p.Rules));
    }
}
