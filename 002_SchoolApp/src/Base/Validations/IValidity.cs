using System;

namespace SchoolApp.Base.Validations
{
    /// <summary>
    /// Interfejs za implementaciju validacije nad viewModelom.
    /// </summary>
    public interface IValidity
    {
        /// <summary>
        /// IsValid has a public setter, so it can differ from what Validate last returned.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Izvrsava sve validacijske operacije koje je potrebno izvesti ovom pogledu. U ovu metodu dolaze uvjeti validacije koji nisu vezani za perzistenciju, nego za rad modela iskljucivo u memoriji.
        /// </summary>
        Boolean Validate();
    }
}
