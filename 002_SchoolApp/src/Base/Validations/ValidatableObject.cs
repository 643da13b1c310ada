/*
 * Wraps a value of type T with a list of rules. Validate runs every rule against Value, puts each
 * failing rule's message into Errors and sets IsValid to whether none failed. Value and IsValid
 * raise change notifications through SetField.
 */
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Base.Validations
{
    public class ValidatableObject<T> : PropertyChangedBase, IValidity
    {
        public ValidatableObject()
        {
            // A new object reports valid until Validate is first called.
            _IsValid = true;
            _Errors = new List<string>();
            _Validations = new List<IValidationRule<T>>();
        }

        private readonly List<IValidationRule<T>> _Validations;
        public List<IValidationRule<T>> Validations
        {
            get { return _Validations; }
        }

        private readonly List<string> _Errors;
        public List<string> Errors
        {
            get { return _Errors; }
        }

        private T _Value;
        public T Value
        {
            get { return _Value; }
            set { SetField(ref _Value, value); }
        }

        private bool _IsValid;
        public bool IsValid
        {
            get { return _IsValid; }
            set { SetField(ref _IsValid, value); }
        }

        public void ResetValue()
        {
            // Only Value and IsValid are reset; Errors keeps the messages from the last Validate
            // run.
            Value = default(T);
            IsValid = true;
        }

        public bool Validate()
        {
            // Cleared first so messages from an earlier run don't remain; the same list instance
            // is kept and refilled.
            Errors.Clear();

            var errors = _Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);

            foreach (var error in errors)
                Errors.Add(error);

            IsValid = !Errors.Any();

            return IsValid;
        }
    }
}
