/*
 * Asynchronously deserializes properties into a dictionary keyed by string name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.Base.Services
{
    public interface IPropertiesDeserializerService
    {
        Task<IDictionary<string, object>> DeserializePropertiesAsync();
    }
}
