/*
 * Checks a model's properties against the ValidationAttribute tags on them and reports the first
 * failure as a ValidationResult with a message for the user. Validate finds the tagged properties
 * by reflection and applies the rule named by each tag. For start-of-period rules it looks up the
 * paired end property through getValidationAttributeValue. ValidationAttribute carries the rule
 * kind and the field name that ends the message.
 */
namespace SchoolApp.Base.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class BaseEntityModel : PropertyChangedBase
    {

        /// <summary>
        /// Returns at the first failing property, so at most one message is reported, in the order
        /// reflection lists the properties. With no tagged property, or none failing, the result
        /// stays true with no message.
        /// </summary>
        public ValidationResult Validate()
        {
            var validationResult = new ValidationResult()
            {
                Result = true
            };

            // The same filtered list is passed to getValidationAttributeValue to find the paired
            // end value.
            var props = GetType().GetProperties().Where(p => p.CustomAttributes.Any(x => x.AttributeType == typeof(ValidationAttribute))).ToList();

            foreach (var prop in props)
            {
                var value = prop.GetValue(this);
                ValidationAttribute? attr = prop.GetCustomAttribute<ValidationAttribute>();

                // TimePeriodEnd and DatePeriodEnd have no case here; those properties are only
                // read through getValidationAttributeValue.
                switch (attr.ValidationType)
                {
                    case ValidationType.NotEmpty:

                        // Only null and the empty string fail, so a value of spaces passes.
                        if (value == null || (value is string && string.IsNullOrEmpty((string)value)))
                        {
                            validationResult = new ValidationResult()
                            {
                                Result = false,
                                Message = Resx.ResourceStrings.PleaseFillInTheField + " " + attr?.FieldName
                            };
                            return validationResult;
                        }

                        break;

                    case ValidationType.NotEmptyEntity:

                        // For an int, zero or a negative ID counts as nothing selected; any other
                        // non-null value passes.
                        if (value == null || (value is int && (int)value <= 0))
                        {
                            validationResult = new ValidationResult()
                            {
                                Result = false,
                                Message = Resx.ResourceStrings.PleaseSelect + " " + attr?.FieldName
                            };
                            return validationResult;
                        }

                        break;

                    case ValidationType.TimePeriodStart:

                        if (value is TimeSpan startTimeSpan)
                        {
                            // The check is skipped when no property is tagged TimePeriodEnd or its
                            // value isn't a TimeSpan.
                            var endTimeSpanValue = getValidationAttributeValue(props, ValidationType.TimePeriodEnd);

                            if (endTimeSpanValue != null && endTimeSpanValue is TimeSpan endTimeSpan)
                            {
                                // Equal times fail too: a start of 10:00 with an end of 10:00
                                // gives the error.
                                if (startTimeSpan >= endTimeSpan)
                                {
                                    validationResult = new ValidationResult()
                                    {
                                        Result = false,
                                        Message = Resx.ResourceStrings.PleaseSelectCorrect + " " + attr?.FieldName
                                    };
                                    return validationResult;
                                }
                            }
                        }

                        break;

                    case ValidationType.DatePeriodStart:
                        if (value is DateTime startDateTime)
                        {
                            var endDateTimeValue = getValidationAttributeValue(props, ValidationType.DatePeriodEnd);

                            if (endDateTimeValue != null && endDateTimeValue is DateTime endDateTime)
                            {
                                // Unlike the time check, equal dates pass; only an end before the
                                // start fails.
                                if (startDateTime > endDateTime)
                                {
                                    validationResult = new ValidationResult()
                                    {
                                        Result = false,
                                        Message = Resx.ResourceStrings.PleaseSelectCorrect + " " + attr?.FieldName
                                    };
                                    return validationResult;
                                }
                            }
                        }

                        break;
                }
            }

            return validationResult;
        }

        /// <summary>
        /// Returns the value of the first property in the list whose tag has the given rule kind,
        /// or null when none has; any later property with the same kind is not read.
        /// </summary>
        private object? getValidationAttributeValue(List<PropertyInfo> properties, ValidationType type)
        {
            foreach (var prop in properties)
            {
                if (prop.GetCustomAttribute<ValidationAttribute>().ValidationType == type)
                {
                    return prop.GetValue(this);
                }
            }

            return null;
        }
    }


    public class ValidationResult
    {
        public bool Result { get; set; }
        public string Message { get; set; }
    }

    public class ValidationAttribute : Attribute
    {
        public string FieldName { get; set; }

        public ValidationType ValidationType { get; set; }

        /// <summary>
        /// The field name follows the resource message after a space in every failure message.
        /// </summary>
        public ValidationAttribute(ValidationType validationType, string fieldName)
        {
            ValidationType = validationType;
            FieldName = fieldName;
        }
    }

}
