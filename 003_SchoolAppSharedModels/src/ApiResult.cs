/*
 * Generic envelope pairing a result of type T with a message and an error flag.
 */
namespace SchoolApp.Shared.Models
{
    public class ApiResult<T>
    {
        public T Result { get; set; }

        public string Message { get; set; }

        public bool ContainErrors { get; set; }
    }
}
