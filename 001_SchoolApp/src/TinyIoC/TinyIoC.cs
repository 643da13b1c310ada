using System.Linq.Expressions;

namespace TinyIoC
{
    /// <summary>
    /// Controls what happens when trying to auto-register a type that is not registered
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve the type, even if the type isn't registered. 
        /// Registered types/options will always take precedence.
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail resolution if type not explicitly registered
        /// </summary>
        Fail,

        /// <summary>
        /// Attempt to resolve unregistered type if requested type is generic
        /// and either registered or can be auto-registered.
        /// All other requests will fail
        /// </summary>
        GenericsOnly
    }

    /// <summary>
    /// Controls what happens when resolving a named registration fails.
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempt unnamed resolution on failure
        /// </summary>
        AttemptUnnamedResolution = 0,

        /// <summary>
        /// Fail resolution if name resolution fails.
        /// </summary>
        Fail = 1,
    }

    /// <summary>
    /// Controls what happens when the same type is registered more than once. RegisterSingle and
    /// Fail both throw, but RegisterSingle only throws at runtime.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Throw exception for duplicate registations at runtime
        /// </summary>
        RegisterSingle = 0,

        /// <summary>
        /// Allow multiple registrations of the same type
        /// </summary>
        RegisterMultiple = 1,


        /// <summary>
        /// Throw exception for duplicate registations at registration time
        /// </summary>
        Fail = 2,
    }
}
