/*
 * Marks a model property for BaseEntityModel.Validate: ValidationType picks the check and
 * FieldName is the label placed in the error message.
 */
using System;

namespace SchoolApp.Base.ViewModels
{
    public class ValidationAttribute : Attribute
    {
        public string FieldName { get; set; }
        public ValidationType ValidationType { get; set; }

        public ValidationAttribute(ValidationType validationType, string fieldName)
        {
            this.ValidationType = validationType;
            this.FieldName = fieldName;
        }

    }
}
