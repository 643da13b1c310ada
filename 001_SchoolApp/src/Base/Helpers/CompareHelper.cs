/*
 * Compares two objects structurally by reflection. Compare sends anything enumerable to
 * CompareEnumerations and everything else to CompareObjects. CompareObjects walks public instance
 * properties and, for each one, picks a value comparison, an element-by-element comparison or
 * recursion by property type. CompareEnumerations calls back into CompareValues or CompareObjects
 * per element. The ignore list holds property names and applies at every nesting level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SchoolApp.Base.Helpers
{
    public static class CompareHelper
    {
        ///<summary>
        ///Any object will be compared
        ///</summary>
        public static bool Compare(object inputObjectA, object inputObjectB, string[] ignorePropertiesList = null)
        {
            // A null ignore list becomes empty, so the helpers below can call Contains without a
            // null check.
            if (ignorePropertiesList == null)
            {
                ignorePropertiesList = new string[0];
            }

            // A string counts as IEnumerable here, so Compare("ab", "ab") compares the two strings
            // char by char through CompareEnumerations.
            if (inputObjectA is IEnumerable || inputObjectB is IEnumerable)
            {
                return CompareEnumerations(inputObjectA, inputObjectB, ignorePropertiesList);
            }

            return CompareObjects(inputObjectA, inputObjectB, ignorePropertiesList);
        }

        ///<summary>
        ///Only complex and class objects should be compared
        ///</summary>
        public static bool CompareObjects(object inputObjectA, object inputObjectB, string[] ignorePropertiesList)
        {
            // Returns true when both inputs are null and false when only one is. Otherwise it
            // returns true only if no compared property differs.
            bool objectsAreEqual = true;

            if (inputObjectA != null && inputObjectB != null)
            {
                var objectTypeA = inputObjectA.GetType();
                // Properties come from A's runtime type, so B must be of that type or derived from
                // it for GetValue on B to succeed. "PreviewStorageURL" is always skipped, even
                // when it is not in the ignore list.
                var propertyInfoArray = objectTypeA.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name != "PreviewStorageURL").ToArray();

                foreach (var propertyInfo in propertyInfoArray)
                {
                    if (propertyInfo.CanRead)
                    {
                        if (!ignorePropertiesList.Contains(propertyInfo.Name))
                        {
                            var objAValue = propertyInfo.GetValue(inputObjectA, null);
                            var objBValue = propertyInfo.GetValue(inputObjectB, null);

                            // A property that is null on both sides counts as equal and is
                            // skipped.
                            if (objAValue != null || objBValue != null)
                            {
                                if (objAValue != null && objBValue == null || objAValue == null && objBValue != null)
                                {
                                    return false;
                                }
                                else if (IsAssignableFrom(propertyInfo.PropertyType) || IsPrimitiveType(propertyInfo.PropertyType) || IsValueType(propertyInfo.PropertyType))
                                {
                                    // The first branch that matches wins. IComparable, primitive
                                    // and value types go to CompareValues, so a string property is
                                    // compared as a value and not as an enumeration.
                                    if (!CompareValues(objAValue, objBValue))
                                    {
                                        System.Console.WriteLine("Property Name {0}", propertyInfo.Name);
                                        
                                        return false;
                                    }
                                }
                                else if (IsEnumerableType(propertyInfo.PropertyType))
                                {
                                    // This name is written to the console before the enumerations
                                    // are compared, whether or not they turn out to differ.
                                    System.Console.WriteLine("Property Name {0}", propertyInfo.Name);
                                    // The same ignore list is passed on, so it also filters
                                    // properties of the collection's elements.
                                    if (!CompareEnumerations(objAValue, objBValue, ignorePropertiesList))
                                    {
                                        return false;
                                    }
                                }
                                else if (propertyInfo.PropertyType.IsClass)
                                {
                                    // Recursing into a nested class re-reads both property values
                                    // and compares them with the same ignore list.
                                    if (!CompareObjects(propertyInfo.GetValue(inputObjectA, null), propertyInfo.GetValue(inputObjectB, null), ignorePropertiesList))
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Reached only for a type that is neither a class nor a value
                                    // type and is neither IComparable nor IEnumerable, such as an
                                    // interface type. Such a property makes the objects unequal
                                    // whenever both sides are set.
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (inputObjectA == null && inputObjectB == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return objectsAreEqual;
        }

        private static bool IsAssignableFrom(Type type)
        {
            // True when the type implements non-generic IComparable, which covers string, the
            // numeric types and DateTime.
            return typeof(System.IComparable).IsAssignableFrom(type);
        }

        private static bool IsPrimitiveType(Type type)
        {
            return type.IsPrimitive;
        }

        private static bool IsValueType(Type type)
        {
            return type.IsValueType;
        }

        private static bool IsEnumerableType(Type type)
        {
            return typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
        }

        private static bool CompareValues(object value1, object value2)
        {
            bool valuesAreEqual = true;
            // Both tests must pass: CompareTo must give 0 when value1 is IComparable, and
            // object.Equals must also return true.
            System.IComparable selfValueComparer = value1 as System.IComparable;

            if (value1 == null && value2 != null || value1 != null && value2 == null)
            {
                valuesAreEqual = false;
            }
            else if (selfValueComparer != null && selfValueComparer.CompareTo(value2) != 0)
            {
                valuesAreEqual = false;
            }
            else if (!object.Equals(value1, value2))
            {
                valuesAreEqual = false;
            }

            return valuesAreEqual;
        }

        private static bool CompareEnumerations(object value1, object value2, string[] ignorePropertiesList)
        {
            // The order of elements matters: [1, 2] and [2, 1] have equal counts but fail at index
            // 0. Two null collections fall through to return true.
            if (value1 == null && value2 != null || value1 != null && value2 == null) { return false; }
            if (value1 != null && value2 != null)
            {
                // Cast<object> boxes value-type elements, so non-generic and generic collections
                // are handled the same way.
                IEnumerable<object> enumerationValueA = ((IEnumerable)value1).Cast<object>();
                IEnumerable<object> enumerationValueB = ((IEnumerable)value2).Cast<object>();

                if (enumerationValueA.Count() != enumerationValueB.Count())
                {
                    return false;
                }

                for (int i = 0; i < enumerationValueA.Count(); i++)
                {
                    var element1 = enumerationValueA.ElementAt(i);
                    var element2 = enumerationValueB.ElementAt(i);
                    // The element's type comes from the first collection's element. When that
                    // element is null, CompareObjects gives true only if the other element is also
                    // null.
                    var typeElement = element1 == null ? null : element1.GetType();
                    //comparing simple types
                    if (typeElement != null && (IsAssignableFrom(typeElement) || IsPrimitiveType(typeElement) || IsValueType(typeElement)))
                    {
                        if (!CompareValues(element1, element2)) { return false; }
                    }
                    else
                    {
                        // An element that is not a simple type is compared property by property,
                        // such as a class instance, or a struct that is neither IComparable nor
                        // primitive.
                        if (!CompareObjects(element1, element2, ignorePropertiesList))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
