// Stand-in for the platform PropertiesDeserializerService that MauiProgram registers (no file of it
// exists): reads the properties an older Xamarin.Forms version of the app saved, so
// PropertiesHelper can move them into Preferences.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Maui.Storage;
using SchoolApp.Base.Services;

namespace SchoolApp.Platforms.Services
{
    public class PropertiesDeserializerService : IPropertiesDeserializerService
    {
        /// <summary>
        /// Xamarin.Forms kept Application.Properties in this file of the app's data folder, as a
        /// dictionary written with DataContractSerializer.
        /// </summary>
        private const string PropertyStoreFile = "PropertyStore.forms";

        /// <summary>
        /// Null when there is no such file or it can't be read.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            return Task.Run(() =>
            {
                var path = Path.Combine(FileSystem.AppDataDirectory, PropertyStoreFile);
                if (!File.Exists(path))
                {
                    return (IDictionary<string, object>)null;
                }

                try
                {
                    using (var stream = File.OpenRead(path))
                    using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
                    {
                        var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                        return (IDictionary<string, object>)serializer.ReadObject(reader);
                    }
                }
                catch (System.Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                    return null;
                }
            });
        }
    }
}
