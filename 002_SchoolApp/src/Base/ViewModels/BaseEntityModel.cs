/*
 * Validates model objects by reflection. Each public property marked with ValidationAttribute is
 * checked according to its ValidationType. The first failing check returns a ValidationResult with
 * Result false and a message built from the attribute's FieldName. A start-of-period property is
 * compared with the property whose attribute has the matching end type, found by
 * getValidationAttributeValue. Properties are checked in the order GetProperties returns them, so
 * when several fail, that order decides which message is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SchoolApp.Base.ViewModels
{
    public class BaseEntityModel : PropertyChangedBase
    {

        public ValidationResult Validate()
        {
            var result = new ValidationResult { Result = true };
            // The attribute type must equal ValidationAttribute exactly, so a subclass of it would
            // not select the property.
            var properties = this.GetType().GetProperties()
                .Where(p => p.CustomAttributes.Any(x => x.AttributeType == typeof(ValidationAttribute))).ToList();
            foreach (var p in properties)
            {
                var val = p.GetValue(this);
                var attr = p.GetCustomAttribute<ValidationAttribute>();
                switch (attr.ValidationType)
                {
                    case ValidationType.NotEmpty:
                        // Null or an empty string fails; whitespace-only text passes here, unlike
                        // NotNullOrEmptyRule.
                        bool errorNotEmpty = (val == null || (val is string && string.IsNullOrEmpty((string)val)));
                        if (errorNotEmpty)
                        {
                            result = new ValidationResult { Result = false , Message= "Будь ласка заповніть поле "+ attr.FieldName };
                            return result;
                        }
                        break;
                    case ValidationType.NotEmptyEntity:
                        // Null or an int of 0 or below fails; WorkshopId 0, for example, fails. A
                        // non-null value of any other type, such as a DayOfWeekModel object,
                        // always passes.
                        bool errorNotEmptyEntity = (val == null || (val is int && (int)val <= 0));
                        if (errorNotEmptyEntity)
                        {
                            result = new ValidationResult { Result = false, Message = "Будь ласка виберіть " + attr.FieldName };
                            return result;
                        }
                        break;
                    case ValidationType.TimePeriodStart:
                        if(val is System.TimeSpan)
                        {
                            var valEnd = getValidationAttributeValue(properties, ValidationType.TimePeriodEnd);
                            // Start must be strictly before end: 09:00 to 09:00 fails, as does
                            // 10:00 to 09:00. With no TimePeriodEnd property, valEnd is null and
                            // the check is skipped.
                            if(valEnd != null && valEnd is System.TimeSpan && (System.TimeSpan)val >= (System.TimeSpan)valEnd)
                            {
                                result = new ValidationResult { Result = false, Message = "Будь ласка виберіть правильний "+ attr.FieldName };
                                return result;
                            }
                        }
                        break;
                    case ValidationType.DatePeriodStart:
                        if(val is System.DateTime)
                        {
                            var valEnd = getValidationAttributeValue(properties, ValidationType.DatePeriodEnd);
                            // Equal dates pass; only a start later than the end fails.
                            if(valEnd != null && valEnd is System.DateTime && (System.DateTime)val > (System.DateTime)valEnd)
                            {
                                result = new ValidationResult { Result = false, Message = "Будь ласка виберіть правильний "+ attr.FieldName };
                                return result;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the first listed property whose attribute has the given type, or
        /// null if none has it. The list holds only attributed properties, so attr is not null
        /// here.
        /// </summary>
        private object getValidationAttributeValue(List<System.Reflection.PropertyInfo> properties, ValidationType type)
        {
            foreach (var p in properties)
            {
                var attr = p.GetCustomAttribute<ValidationAttribute>();
                if(attr.ValidationType == type)
                {
                    return p.GetValue(this);
                }
            }
            return null;
        }
    }
}
