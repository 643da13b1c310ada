/*
 * Check tests a T value, and ValidationMessage holds settable text.
 */
using SchoolApp.Base.ViewModels;
using System;

namespace SchoolApp.Base.Validations
{
    public interface IValidationRule<T>
    {
        String ValidationMessage { get; set; }

        Boolean Check(T value);
    }
}
